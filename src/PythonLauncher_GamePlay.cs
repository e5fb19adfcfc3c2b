/*
 * Runs a Python camera script as a child process when the scene starts. The script's output and
 * error lines are forwarded to the Unity console, and the process is killed when the application
 * quits. The process is kept in a static field, so when the scene is loaded again, Start first
 * kills the process left from the previous load.
 */
using UnityEngine;
using System.Diagnostics;
using System.Text;
using System.IO;
using System;

public class PythonLauncher_GamePlay : MonoBehaviour
{
    private static Process pythonProcess;

    void Start()
    {
        if (pythonProcess != null && !pythonProcess.HasExited)
        {
            UnityEngine.Debug.LogWarning("🔁 이전 Python 프로세스를 종료합니다");
            try
            {
                pythonProcess.Kill();
                pythonProcess.WaitForExit();
                pythonProcess.Dispose();
                pythonProcess = null;
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogError("❌ 이전 프로세스 종료 실패: " + ex.Message);
            }
        }

        // Only the script file is checked for existence below. If the interpreter path is wrong,
        // the error surfaces when Start throws and is logged by the catch.
        string pythonPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
            @"AppData\Local\Programs\Python\Python312\python.exe"
        );

        // In the editor, Application.dataPath is the Assets folder, so the script is looked for in
        // a PythonCode folder at the project root.
        string pythonScript = Path.GetFullPath(Path.Combine(Application.dataPath, "../PythonCode/cam_GamePlay.py"));

        if (!File.Exists(pythonScript))
        {
            UnityEngine.Debug.LogError("❌ Python 스크립트를 찾을 수 없습니다: " + pythonScript);
            return;
        }

        UnityEngine.Debug.Log("[PythonLauncher] 실행 경로 확인됨: " + pythonScript);

        pythonProcess = new Process();
        pythonProcess.StartInfo.FileName = pythonPath;
        pythonProcess.StartInfo.Arguments = $"\"{pythonScript}\"";
        // Shell execution must be off for output redirection to work. The handlers below then
        // receive each line on a background thread.
        pythonProcess.StartInfo.UseShellExecute = false;
        pythonProcess.StartInfo.CreateNoWindow = true;
        pythonProcess.StartInfo.RedirectStandardOutput = true;
        pythonProcess.StartInfo.RedirectStandardError = true;
        pythonProcess.StartInfo.StandardOutputEncoding = System.Text.Encoding.UTF8;
        pythonProcess.StartInfo.StandardErrorEncoding = System.Text.Encoding.UTF8;

        pythonProcess.OutputDataReceived += (sender, args) => {
            if (!string.IsNullOrEmpty(args.Data))
                UnityEngine.Debug.Log("[Python] " + args.Data);
        };

        pythonProcess.ErrorDataReceived += (sender, args) => {
            if (!string.IsNullOrEmpty(args.Data))
                UnityEngine.Debug.LogError("[PythonError] " + args.Data);
        };

        try
        {
            pythonProcess.Start();
            // The data handlers only fire after these asynchronous reads have begun, which must
            // come after Start.
            pythonProcess.BeginOutputReadLine();
            pythonProcess.BeginErrorReadLine();
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.LogError("❌ Python 실행 실패: " + ex.Message);
            pythonProcess.Dispose();
            pythonProcess = null;
        }
    }

    void OnApplicationQuit()
    {
        if (pythonProcess != null && !pythonProcess.HasExited)
        {
            try
            {
                pythonProcess.Kill();
                pythonProcess.WaitForExit();
                pythonProcess.Dispose();
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogError("❌ 종료 중 오류: " + ex.Message);
            }
        }
    }
}
