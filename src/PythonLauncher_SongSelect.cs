/*
 * Start builds the interpreter path under the user profile and the script path from the data
 * folder, logs and gives up if the script is missing, then starts Python with no window and no
 * output redirection, so nothing the script prints reaches the console. The handle lives in an
 * instance field, and OnDestroy kills it only while the process is still running.
 */
using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// Starts cam_SongSelect.py from the PythonCode folder next to Assets, and kills it when the
/// launcher is destroyed: on leaving the scene or when the app quits.
/// </summary>
public class PythonLauncher_SongSelect : MonoBehaviour
{
    private Process pythonProcess;

    void Start()
    {
        string pythonPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
            @"AppData\\Local\\Programs\\Python\\Python312\\python.exe"
        );

        string scriptPath = Path.GetFullPath(
            Path.Combine(Application.dataPath, "../PythonCode/cam_SongSelect.py")
        );

        if (!File.Exists(scriptPath))
        {
            Debug.LogError("[PythonLauncher] ❌ cam_SongSelect.py 파일이 존재하지 않음: " + scriptPath);
            return;
        }

        ProcessStartInfo startInfo = new ProcessStartInfo
        {
            FileName = pythonPath,
            Arguments = "\"" + scriptPath + "\"",
            UseShellExecute = false,
            CreateNoWindow = true,
            RedirectStandardOutput = false,
            RedirectStandardError = false
        };

        pythonProcess = new Process { StartInfo = startInfo };
        try
        {
            pythonProcess.Start();
            Debug.Log("[PythonLauncher] ✅ cam_SongSelect.py 실행됨");
        }
        catch (Exception e)
        {
            Debug.LogError("[PythonLauncher] ❌ 실행 실패: " + e.Message);
            // The handle is disposed and cleared here, so OnDestroy sees null and does nothing.
            pythonProcess.Dispose();
            pythonProcess = null;
        }
    }

    private void OnDestroy()
    {
        if (pythonProcess != null && !pythonProcess.HasExited)
        {
            // Kill is sent without waiting for exit before the handle is disposed.
            pythonProcess.Kill();
            pythonProcess.Dispose();
            Debug.Log("[PythonLauncher] 🛑 cam_SongSelect.py 종료됨");
        }
    }
}
