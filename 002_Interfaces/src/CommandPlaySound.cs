using System.Collections;
using UnityEngine;

/// <summary>
/// This class plays a sound.
/// </summary>
/// <example>	<code>
/// <Content name="sound2" type="Sound" PosX="0" PosY="0" PosZ="0" Trigger="Play">
///	   <defSound>
///		 <Media type="source">sound/sound/source.wav</Media>
///		 <pan>0.5</pan>
///		 <volume>0.5</volume>
///		 <pitch>0.5</pitch>
///	   </defSound>
/// 
///	 <defCmd name="Play" type="Control" Module="Sound">
///	   <Action state="play" failstate="stop">Play</Action>
///	 </defCmd>
///   </Content> 	</code>
///   </example>
public class CommandPlaySound : Command
{
    private WWW m_WWW;
    private string m_Url;

    /// <summary>
    /// Applied to AudioSource.panStereo, range -1 (left) to 1 (right).
    /// </summary>
    private readonly float m_DefaultPan = 0f; // middle, -1..0..1
    private readonly float m_DefaultVolume = 1.0f; // 0..1
    private readonly float m_DefaultPitch = 1.0f; // 0..1

    private float m_Pan;
    private float m_Volume;
    private float m_Pitch;
    private float m_FadeTime;

    #region ICommand implementation

    /// <summary>
    /// Initializes a new instance of the <see cref="CommandPlaySound"/> class.
    /// </summary>
    public CommandPlaySound()
    {
    }
    
    /// <summary>
    /// Missing pan, volume or pitch tags keep the defaults; a missing fade tag leaves fade time at
    /// 0, meaning no fade.
    /// </summary>
    override public void Init(XMLNode node)
    {
        base.Init(node);
        m_Pan = m_DefaultPan;
        m_Volume = m_DefaultVolume;
        m_Pitch = m_DefaultPitch;

        // media
        XMLNode xmlNode = node.GetNode("media>0");

        // pan
        xmlNode = node.GetNode("pan>0");
        if (xmlNode != null)
        {
            string panString = xmlNode.GetValue("_text");
            // Parsed with the invariant culture, so "0.5" reads the same whatever the
            // machine's decimal separator is.
            m_Pan = System.Convert.ToSingle(panString, System.Globalization.CultureInfo.InvariantCulture);
        }
        // volume
        xmlNode = node.GetNode("volume>0");
        if (xmlNode != null)
        {
            string volString = xmlNode.GetValue("_text");
            m_Volume = System.Convert.ToSingle(volString, System.Globalization.CultureInfo.InvariantCulture);
        }
        // pitch
        xmlNode = node.GetNode("pitch>0");
        if (xmlNode != null)
        {
            string pitchString = xmlNode.GetValue("_text");
            m_Pitch = System.Convert.ToSingle(pitchString, System.Globalization.CultureInfo.InvariantCulture);
        }
        // fade
        xmlNode = node.GetNode("fade>0");
        if (xmlNode != null)
        {
            string fadeString = xmlNode.GetValue("_text");
            m_FadeTime = System.Convert.ToSingle(fadeString, System.Globalization.CultureInfo.InvariantCulture);
        }

        bool loop = false;
        xmlNode = node.GetNode("loop>0");
        if (xmlNode != null)
        {
            string loopString = xmlNode.GetValue("_text");
            // Only "True" or "False" (any case) parse; other text throws a FormatException.
            loop = System.Convert.ToBoolean(loopString);
        }

        // assign parameters
        gameObject.GetComponent<AudioSource>().loop = loop;
    }
    #endregion

    #region ICommand implementation
    protected override void OnExecute()
    {
        gameObject.GetComponent<AudioSource>().panStereo = m_Pan;
        gameObject.GetComponent<AudioSource>().volume = m_Volume;
        gameObject.GetComponent<AudioSource>().pitch = m_Pitch;

        gameObject.GetComponent<AudioSource>().Play();

        // With a positive fade time, iTween ramps the volume from 0 up to the configured value.
        if (m_FadeTime > 0)
        {
            iTween.AudioFrom(gameObject, iTween.Hash(
                "volume", 0f,
                "time", m_FadeTime,
                "easetype", iTween.EaseType.linear));
        }
    }

    /// <summary>
    /// Starts a streaming download of the clip, then waits each frame until loading is no longer in
    /// progress.
    /// </summary>
    private IEnumerator LoadSound(string url)
    {
        // loads remote sounds, regardless of format (MP3, ACC!, WAV)
        m_WWW = new WWW(url);
        gameObject.GetComponent<AudioSource>().clip = m_WWW.GetAudioClip(false, true);
        // wait for web player load
        while (m_WWW.GetAudioClip().loadState == AudioDataLoadState.Loading)
        {
            yield return null;
        }
    }
    #endregion
}
