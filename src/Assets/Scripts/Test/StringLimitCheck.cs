/*
 * When editing ends, runs the text through BStringUtil's byte-limit check with 10, writes the out
 * string back into the field and logs the returned flag.
 */
using PelbeRio;
using UnityEngine;
using UnityEngine.UI;

public class StringLimitCheck : MonoBehaviour
{
    public InputField inputField;

    private void Awake()
    {
        inputField.onEndEdit.AddListener(OnEndEdit);
    }

    private void OnEndEdit(string content)
    {
        bool isLimit = false;
        isLimit = BStringUtil.CheckStringByteLimit(content, 10, out content);
        inputField.text = content;
        BLog.Log("string limit = {0}", isLimit.ToString());
    }
}
