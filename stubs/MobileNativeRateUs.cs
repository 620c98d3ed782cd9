// Stand-in for the native rate dialog plug-in: there is no phone here, it prints the dialog.
using UnityEngine;

public class MobileNativeRateUs
{
    private readonly string m_Title;

    private readonly string m_Message;

    private string m_AndroidUrl = string.Empty;

    public MobileNativeRateUs( string title, string message )
    {
        m_Title = title;
        m_Message = message;
    }

    public void SetAndroidAppUrl( string url ) { m_AndroidUrl = url; }

    public void Start() { Debug.Log( $"Rate dialog: {m_Title} {m_Message} ({m_AndroidUrl})" ); }
}
