/*
 * Starts a Python script from the PythonCode folder beside the project's data folder and forwards
 * its output to the Unity console. The process handle is static, so a new launcher's Start first
 * kills a still-running process left by an earlier one, and OnApplicationQuit kills the current
 * one.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using UnityEngine;

public class PythonLauncher : MonoBehaviour
{
    private static Process pythonProcess;

    public string scriptFileName;

    void Start()
    {
        LaunchPythonWithTermination(scriptFileName);
    }

    void LaunchPythonWithTermination(string pyFileName)
    {
        // 이미 실행 중이면 종료
        if (pythonProcess != null && !pythonProcess.HasExited)
        {
            try
            {
                pythonProcess.Kill();
                // Waiting for exit before the new launch keeps two script processes from running
                // at once.
                pythonProcess.WaitForExit();
                pythonProcess.Dispose();
                pythonProcess = null;
            }
            catch {}
        }

        // The interpreter is looked for at a fixed folder under the user profile; if it is not
        // there, Start throws and the catch below logs it.
        string pythonPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
                                         @"AppData\Local\Programs\Python\Python312\python.exe");

        string scriptPath = Path.GetFullPath(Path.Combine(Application.dataPath, "../PythonCode/" + pyFileName));

        // A missing script ends the launch without a log.
        if (!File.Exists(scriptPath)) return;

        pythonProcess = new Process();
        pythonProcess.StartInfo.FileName = pythonPath;
        // The path is quoted so spaces in it stay one argument.
        pythonProcess.StartInfo.Arguments = "\"" + scriptPath + "\"";
        pythonProcess.StartInfo.UseShellExecute = false;
        pythonProcess.StartInfo.CreateNoWindow = true;
        pythonProcess.StartInfo.RedirectStandardOutput = true;
        pythonProcess.StartInfo.RedirectStandardError = true;
        pythonProcess.StartInfo.StandardOutputEncoding = Encoding.UTF8;
        pythonProcess.StartInfo.StandardErrorEncoding = Encoding.UTF8;

        pythonProcess.OutputDataReceived += (sender, args) => {
            if (!string.IsNullOrEmpty(args.Data)) UnityEngine.Debug.Log("[Python] " + args.Data);
        };
        pythonProcess.ErrorDataReceived += (sender, args) => {
            if (!string.IsNullOrEmpty(args.Data)) UnityEngine.Debug.LogError("[PythonError] " + args.Data);
        };

        try
        {
            pythonProcess.Start();
            // Asynchronous line reading can begin only after Start; each non-empty line reaches
            // the handlers above, tagged as output or error.
            pythonProcess.BeginOutputReadLine();
            pythonProcess.BeginErrorReadLine();
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogError("❌ Python 실행 실패: " + e.Message);
            pythonProcess.Dispose();
            pythonProcess = null;
        }
    }

    // Unity 종료 시 Python 프로세스도 종료
    void OnApplicationQuit()
    {
        if (pythonProcess != null && !pythonProcess.HasExited)
        {
            try
            {
                pythonProcess.Kill();
                pythonProcess.Dispose();
            }
            catch {}
        }
    }
}
