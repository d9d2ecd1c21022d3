/*
 * Runs CubeMove against a fake sensor: xUnit builds a fresh instance for each test, whose
 * constructor starts socat to join two pseudo-terminals, so /dev/ttyUSB7 acts as the sensor's port
 * and /tmp/imu7 as its far end, then calls Start. Send writes a line to the far end and runs one
 * Update, and Sensed reads back what WriteData sends. Dispose quits the cube and stops socat.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CubeMoveTests : IDisposable {
    private readonly Process sensor;
    private readonly CubeMove cube = new CubeMove { pitchText = new Text(), rollText = new Text(), yawText = new Text(), comDropdown = new Dropdown() };

    public CubeMoveTests() {
        // Removes a link left by an earlier run, so the loop below waits for this socat's own
        // link.
        File.Delete("/tmp/imu7");
        sensor = Process.Start("socat", "pty,raw,echo=0,link=/dev/ttyUSB7 pty,raw,echo=0,link=/tmp/imu7");
        // socat starts asynchronously; Start must run only once the link exists, or the port list
        // could miss it.
        while (!File.Exists("/tmp/imu7")) {
            Thread.Sleep(10);
        }
        cube.SendMessage("Start");
    }

    public void Dispose() {
        cube.SendMessage("OnApplicationQuit");
        if (!sensor.HasExited) {
            sensor.Kill();
        }
        sensor.WaitForExit();
    }

    private void Connect() {
        cube.comDropdown.value = cube.comDropdown.options.IndexOf("/dev/ttyUSB7");
        cube.connectCom();
    }

    private void Send(string line) {
        File.WriteAllText("/tmp/imu7", line + "\n");
        // Gives the reader time to receive the line before Update applies it.
        Thread.Sleep(500);
        cube.SendMessage("Update");
    }

    private string Sensed(string data) {
        // The far end is opened before WriteData, so the bytes sent are there to read; nothing
        // within 500 ms gives "".
        using (var port = new SerialPort("/tmp/imu7")) {
            port.Open();
            cube.WriteData(data);
            Thread.Sleep(500);
            return port.BytesToRead > 0 ? port.ReadExisting() : "";
        }
    }

    [Fact]
    public void StartListsTheSensorsPort() {
        Assert.Contains("/dev/ttyUSB7", cube.comDropdown.options);
    }

    [Fact]
    public void GoodLinesTurnTheCubeAndBadLinesKeepTheLastAngles() {
        Connect();
        Send("10,20.5,30");
        // Pitch 10, roll 20.5, yaw 30 are expected as x = 10, y = -30 (yaw negated), z = -20.5
        // (roll negated).
        Assert.Equal(new Vector3(10, -30, -20.5f), cube.transform.eulerAngles);
        Assert.Equal("pitch: 10 roll: 20.5 yaw: 30", cube.pitchText.text + " " + cube.rollText.text + " " + cube.yawText.text);
        // One line with too few fields and one with a non-number are both expected to leave the
        // angles unchanged.
        Send("1,2\n1,x,3");
        Assert.Equal(new Vector3(10, -30, -20.5f), cube.transform.eulerAngles);
    }

    [Fact]
    public void UnpluggedPortIsLoggedAndStaysClosed() {
        // Killing socat and deleting the link makes opening the still-listed port fail; stdout is
        // captured to check the logged error.
        sensor.Kill();
        sensor.WaitForExit();
        File.Delete("/dev/ttyUSB7");
        var log = new StringWriter();
        Console.SetOut(log);
        Connect();
        cube.WriteData("x");
        cube.SendMessage("OnApplicationQuit");
        Assert.Contains("No such file or directory", log.ToString());
    }

    [Fact]
    public void WriteDataReachesTheSensor() {
        // WriteData before any port is open is expected not to throw.
        cube.WriteData("x");
        Connect();
        Assert.Equal("hello\n", Sensed("hello\n"));
    }

    [Fact]
    public void QuitClosesThePortAndEndsTheReader() {
        // Connecting twice and then quitting must leave the descriptor count as before, so the
        // first port must not stay open.
        int fds = Directory.GetFiles("/proc/self/fd").Length;
        Connect();
        Connect();
        cube.SendMessage("OnApplicationQuit");
        Assert.Equal(fds, Directory.GetFiles("/proc/self/fd").Length);
        Send("4,5,6");
        Assert.Equal("pitch: 0", cube.pitchText.text);
    }

    [Fact]
    public void AnglesParseAlikeUnderACommaDecimalCulture() {
        // de-DE uses a comma as decimal separator; threads started afterwards take this culture,
        // yet 20.5 must still parse.
        CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("de-DE");
        try {
            Connect();
            Send("10,20.5,30");
            Assert.Equal(-20.5f, cube.transform.eulerAngles.z);
        } finally {
            CultureInfo.DefaultThreadCurrentCulture = null;
        }
    }
}
