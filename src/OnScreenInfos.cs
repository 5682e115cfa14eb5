using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a title and a subtitle on screen for a given time, e.g. the dungeon name and floor.
/// </summary>
public class OnScreenInfos : MonoBehaviour
{
    public Text txtTitle;
    public Text txtSubtitle;

    public void ShowOnScreenInfo(string title, string subtitle, float seconds)
    {
        // A new info replaces the shown one, so an older timer must not hide it early.
        StopAllCoroutines();
        StartCoroutine(ShowRoutine(title, subtitle, seconds));
    }

    IEnumerator ShowRoutine(string title, string subtitle, float seconds)
    {
        txtTitle.text = title;
        txtSubtitle.text = subtitle;
        txtTitle.enabled = txtSubtitle.enabled = true;
        yield return new WaitForSeconds(seconds);
        txtTitle.enabled = txtSubtitle.enabled = false;
    }
}
