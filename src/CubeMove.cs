/*
 * Reads orientation angles from a serial port and shows them on this object and in three text
 * labels. Start lists the available ports in the dropdown, and connectCom opens the selected one.
 * If the port opens, connectCom starts a background thread that parses comma-separated lines into
 * the pitch, roll and yaw fields. Update reads those fields every frame on the main thread. On
 * quit, the port is closed and the thread aborted.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Ports;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
    public class CubeMove : MonoBehaviour {
        public Text pitchText;
        public Text rollText;
        public Text yawText;

        public Dropdown comDropdown;
        public string portName = "COM3";
        public int baudRate = 115200;
        //奇偶校验
        private Parity parity = Parity.None;
        public int dataBits = 8;
        //停止位
        private StopBits stopBits = StopBits.One;

        public List<byte> listReceive = new List<byte>();
        private SerialPort sp;
        private Thread dataReceiveThread;

        /// <summary>
        /// The reader thread starts only if Open succeeded, because OpenPort logs a failed Open
        /// instead of throwing.
        /// </summary>
        public void connectCom() {
            OpenPort();
            if (sp.IsOpen) {
                dataReceiveThread = new Thread(new ThreadStart(DataReceiveFunction));
                dataReceiveThread.Start();
            }
        }

        void Start() {
            string[] readPortNames=SerialPort.GetPortNames();

            List<string> listPortNames = new List<string>();
            for (int i=0;i<readPortNames.Length;++i) {
                listPortNames.Add(readPortNames[i]);
            }

            comDropdown.ClearOptions();
            comDropdown.AddOptions(listPortNames);
        }
        
        void Update() {
            // Yaw and roll are negated here. For example, pitch 10.5, roll -3 and yaw 90 give
            // euler angles (10.5, -90, 3).
            transform.eulerAngles = new Vector3(pitch, -yaw, -roll);
            pitchText.text = "pitch: " + pitch;
            rollText.text = "roll: " + roll;
            yawText.text = "yaw: " + yaw;
        }


        private void dataReceivedFunc(
             object sender, SerialDataReceivedEventArgs e) {
            print("++++++++");
            Debug.Log("data rev-------------------");
        }


        //开启串口
        public void OpenPort() {
            // Reopening first calls ClosePort, which also aborts the current reader thread.
            if (sp != null && sp.IsOpen) {
                ClosePort();
            }
            // The port name comes from the dropdown's visible caption, so portName is not used
            // here.
            sp = new SerialPort(comDropdown.captionText.text, baudRate, parity, dataBits, stopBits);
            // With this timeout, a ReadLine that gets no full line within 400 ms throws, and the
            // reader loop swallows that and tries again.
            sp.ReadTimeout = 400;

            try {
            sp.Open();

            } catch (System.Exception ex) {
                Debug.Log(ex.Message);
            }
            print(sp.PortName);
            print(sp.BaudRate);
        }
        //程序退出时自动接方法
        void OnApplicationQuit() {
            ClosePort();
        }
        //关闭串口
        public void ClosePort() {
            try {
                sp.Close();
                dataReceiveThread.Abort();
            } catch (System.Exception ex) {
                Debug.Log(ex.Message);
            }
        }

        private char[] strchar = new char[100];
        private void PrintData() {
            for (int i = 0; i < listReceive.Count; i++) {
                strchar[i] = (char)listReceive[i];
                str = new string(strchar);
            }
            Debug.Log(str);
        }

        private void DataReceiveFunction() {
            // The loop ends after ClosePort closes the port.
            while (sp != null && sp.IsOpen) {
                Thread.Sleep(10); 
                try {
                    string[] dataArray = sp.ReadLine().Split(',');
                    // Lines that do not split into exactly three fields are ignored. If any field
                    // fails to parse, the exception is swallowed before any assignment, so the
                    // previous angles stay.
                    if (dataArray.Length == 3) {
                        float[] angles = Array.ConvertAll(dataArray, s => Convert.ToSingle(s, CultureInfo.InvariantCulture));
                        pitch = angles[0];
                        roll = angles[1];
                        yaw = angles[2];
                    }
                }catch (Exception) {

                }
            }
        }

        //发送数据
        public void WriteData(string dataStr) {
            if (sp != null && sp.IsOpen) {
                sp.Write(dataStr);
            }
        }

        private string str;
        /// <summary>
        /// These are written by the reader thread and read by Update, with no lock.
        /// </summary>
        float pitch = 0.0f;
        float roll = 0.0f;
        float yaw = 0.0f;
    }
