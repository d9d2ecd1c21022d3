// Stand-in for the Unity engine: only what CubeMove and the example call.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    public class MonoBehaviour {
        public Transform transform = new Transform();

        public static void print(object message) {
            Debug.Log(message);
        }

        public void SendMessage(string methodName) {
            // A missing method makes Invoke throw here, unlike Unity, which logs an error instead;
            // only this object is searched, not other components on a GameObject.
            GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(this, null);
        }
    }

    public class Transform {
        public Vector3 eulerAngles;
    }

    public struct Vector3 {
        public float x, y, z;

        public Vector3(float x, float y, float z) {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public override string ToString() {
            return "(" + x + ", " + y + ", " + z + ")";
        }
    }

    public static class Debug {
        public static void Log(object message) {
            Console.WriteLine(message);
        }
    }
}

namespace UnityEngine.UI {
    public class Text {
        public string text = "";
    }

    public class Dropdown {
        public List<string> options = new List<string>();
        public Text captionText = new Text();
        private int selected;

        public int value {
            get { return selected; }
            set {
                selected = value;
                captionText.text = value >= 0 && value < options.Count ? options[value] : "";
            }
        }

        public void ClearOptions() {
            options.Clear();
        }

        public void AddOptions(List<string> newOptions) {
            options.AddRange(newOptions);
            value = selected;
        }
    }
}
