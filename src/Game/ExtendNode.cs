/*
 * A FairyGUI label component that, once built from its XML, binds its graph, icon loader, play
 * button and "visible" controller, wires the play button's click, and starts hidden with no
 * pending show and index 0. OnHide stops the image coroutine on the shared singleton runner and
 * hides the node again.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

public class ExtendNode : GLabel
{
    private Controller ctr;

    private GGraph node;

    private string belongUI = string.Empty;

    private GLoader img;
    private WaitForSeconds wait = new WaitForSeconds(0.15f);
    private bool canShow;
    private int index;

    public override void ConstructFromXML(XML xml)
    {
        base.ConstructFromXML(xml);
        node = GetChild("node").asGraph;
        img = GetChild("icon").asLoader;
        GetChild("btn_play").asButton.onClick.Add(OnClickPlay);
        ctr = GetController("visible");
        visible = false;
        canShow = false;
        index = 0;
    }

    public UIWindow parentUI { get; set; }

    private void CheckLinkInfo(object data)
    {
    }

    private void OnClickPlay()
    {
    }

    public void OnShow(string ui = "Main")
    {
    }

    public void Refresh()
    {
    }

    private void UpdateInfo()
    {
    }

    private System.Collections.IEnumerator RefreshImg()
    {
        yield return 0;
    }

    public void OnHide(bool hideByUI)
    {
        // Only a hide triggered by the owning UI clears canShow; other hides leave it as it was.
        if (hideByUI)
        {
            canShow = false;
        }

        PelbeRio.BMonoSingleton<MonoBehaviour>.I.StopCoroutine(RefreshImg());
        visible = false;
    }
}
