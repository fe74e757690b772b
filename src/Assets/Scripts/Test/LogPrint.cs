/*
 * Mirrors every BLog message into a UI Text label, subscribing in Awake and unsubscribing in
 * OnDestroy. Public actions clear the label, delete a saved JSON file, and rerun a LoadExample
 * coroutine.
 */
using PelbeRio;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class LogPrint : MonoBehaviour
{
    public Text logLabel;
    private LoadExample loadTest;

    private void Awake()
    {
        BLog.OnLog += PrintLog;
    }

    private void Start()
    {
        loadTest = FindObjectOfType<LoadExample>();

    }

    private void Update()
    {

    }

    private void OnDestroy()
    {
        BLog.OnLog -= PrintLog;
    }

    private void PrintLog(string content, BLogLevel level)
    {
        // Each message is appended on a new line after the existing text, and the level is
        // ignored, so messages of every level are shown.
        logLabel.text += "\n";
        logLabel.text += content;
    }

    public void Clear()
    {
        logLabel.text = string.Empty;
    }

    public void Delete()
    {
        var path = Path.Combine(Application.persistentDataPath, "sourceJsonInfo.json");
        if (File.Exists(path))
        {
            File.Delete(path);
        }
    }

    public void Restart()
    {
        // Restart does nothing if Start found no LoadExample.
        if (loadTest == null)
        {
            return;
        }
        StartCoroutine(loadTest.Start());
    }
}
