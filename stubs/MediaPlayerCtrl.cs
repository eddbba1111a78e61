// Stand-in of the Easy Movie Texture video player plugin (MediaPlayerCtrl, SeekBarCtrl): it plays
// uncompressed WAV as the video (the stand-in server serves videos as silent WAV). The duration is
// read from the WAV header; the position advances while it plays.
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
    public enum MEDIAPLAYER_STATE
    {
        NOT_READY, READY, END, PLAYING, PAUSED, STOPPED, ERROR
    }

    public delegate void VideoReady();

    public delegate void VideoEnd();

    public VideoReady OnReady;
    public VideoEnd OnEnd;

    MEDIAPLAYER_STATE stato = MEDIAPLAYER_STATE.NOT_READY;
    WWW caricamento;
    int durata;
    float posizione;

    public void Load(string strFileName)
    {
        caricamento = new WWW(strFileName);
        stato = MEDIAPLAYER_STATE.NOT_READY;
    }

    public void Play()
    {
        if (stato != MEDIAPLAYER_STATE.NOT_READY && stato != MEDIAPLAYER_STATE.ERROR)
        {
            stato = MEDIAPLAYER_STATE.PLAYING;
        }
    }

    public void Pause()
    {
        if (stato == MEDIAPLAYER_STATE.PLAYING)
        {
            stato = MEDIAPLAYER_STATE.PAUSED;
        }
    }

    public void Stop()
    {
        stato = MEDIAPLAYER_STATE.STOPPED;
        posizione = 0f;
    }

    public void UnLoad()
    {
        caricamento = null;
        durata = 0;
        stato = MEDIAPLAYER_STATE.NOT_READY;
    }

    public int GetDuration()
    {
        return durata;
    }

    public int GetSeekPosition()
    {
        return (int)posizione;
    }

    public float GetSeekBarValue()
    {
        return durata > 0 ? posizione / durata : 0f;
    }

    public void SetSeekBarValue(float fValue)
    {
        posizione = fValue * durata;
    }

    public MEDIAPLAYER_STATE GetCurrentState()
    {
        return stato;
    }

    // durata = byte dei dati / byte al secondo, dall'intestazione del WAV
    void Update()
    {
        if (caricamento != null && caricamento.isDone)
        {
            byte[] b = caricamento.bytes;
            caricamento = null;
            if (b.Length < 44 || System.Text.Encoding.ASCII.GetString(b, 8, 4) != "WAVE")
            {
                stato = MEDIAPLAYER_STATE.ERROR;
                return;
            }
            durata = (int)(System.BitConverter.ToInt32(b, 40) * 1000L / System.BitConverter.ToInt32(b, 28));
            posizione = 0f;
            stato = MEDIAPLAYER_STATE.READY;
            OnReady?.Invoke();
        }
        if (stato == MEDIAPLAYER_STATE.PLAYING)
        {
            posizione += Time.deltaTime * 1000f;
            if (posizione >= durata)
            {
                posizione = durata;
                stato = MEDIAPLAYER_STATE.END;
                OnEnd?.Invoke();
            }
        }
    }
}

public class SeekBarCtrl : MonoBehaviour
{
    public MediaPlayerCtrl m_srcVideo;
}
