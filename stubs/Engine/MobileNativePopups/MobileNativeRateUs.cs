// Stand-in for Mobile Native Popups' rate dialog (global MobileNativeRateUs, MNDialogResult): the player always picks "rate".
using System;
using UnityEngine;

public enum MNDialogResult { RATED, REMIND_ME_LATER, NO }

public class MobileNativeRateUs
{
    // How many rate dialogs have been shown (stand-in only).
    public static int ShownCount;

    public event Action<MNDialogResult> OnComplete;

    private string m_appUrl;

    public MobileNativeRateUs(string title, string message) { }

    public void SetAndroidAppUrl(string url)
    {
        m_appUrl = url;
    }

    // Shows the dialog; "rate" opens the app's store page, then the result is reported.
    public void Start()
    {
        ShownCount++;
        if (!string.IsNullOrEmpty(m_appUrl))
        {
            Application.OpenURL(m_appUrl);
        }
        if (OnComplete != null)
        {
            OnComplete(MNDialogResult.RATED);
        }
    }
}
