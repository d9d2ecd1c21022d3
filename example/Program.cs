// The engine's part: creates CubeMove as the scene wires it, delivers its messages and runs its frames.
using System;
using System.Threading;
using UnityEngine.UI;

class Program {
    static void Main(string[] args) {
        // Sets the fields that the scene would wire in the editor; CubeMove uses them once its
        // Start runs.
        var cube = new CubeMove { pitchText = new Text(), rollText = new Text(), yawText = new Text(), comDropdown = new Dropdown() };
        cube.SendMessage("Start");
        Console.WriteLine("ports: " + string.Join(" ", cube.comDropdown.options));
        // args[0] names the port to use. IndexOf gives -1 when the name is not among the listed
        // ports.
        cube.comDropdown.value = cube.comDropdown.options.IndexOf(args[0]);
        cube.connectCom();
        // Console.ReadLine blocks, so stdin is read on its own thread while the loop below keeps
        // calling Update; end of input ends this thread and the loop with it.
        var input = new Thread(() => {
            string line;
            while ((line = Console.ReadLine()) != null) {
                cube.WriteData(line + "\n");
            }
        });
        input.Start();
        string shown = "";
        while (input.IsAlive) {
            cube.SendMessage("Update");
            string now = cube.pitchText.text + "  " + cube.rollText.text + "  " + cube.yawText.text + "  rotation " + cube.transform.eulerAngles;
            // A frame runs every 20 ms, so output is written only when the texts or the rotation
            // change.
            if (now != shown) {
                Console.WriteLine(shown = now);
            }
            Thread.Sleep(20);
        }
        cube.SendMessage("OnApplicationQuit");
    }
}
