/*
 * Advances a progress bar frame by frame, with no link to real data. Once the bar is full and
 * bNeedSendFinishMsg is set, it calls the Lua CallUIEvent hook for LoadingPanel.
 */
using UnityEngine;
using UnityEngine.UI;

public class BYUpdateAssets : MonoBehaviour
{
    public Slider progress;
    public Text progressNum;

    public bool bNeedSendFinishMsg = true;

    float pNum;

	// Use this for initialization
	void Start () {
	}

	void Update () {

        if (pNum >= 1 && bNeedSendFinishMsg)
        {
            UnityToLua.CallLua("CallUIEvent", "Click", "LoadingPanel", "OnFinishUpdata");
        }
        else
        {
			// Steps 0.02 per frame, so the bar reaches 100% after 50 frames, however long they
			// are.
			pNum = Mathf.MoveTowards(pNum, 1f, 0.02f);
            progress.value = pNum;
            progressNum.text = (int)(pNum * 100) + "%";
        }
    }
}
