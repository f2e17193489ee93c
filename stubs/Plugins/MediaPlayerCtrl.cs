// Stand-in for MediaPlayerCtrl, the movie-to-texture player of a third-party Unity video plug-in.
// No decoding: Load takes the clip's length from its MP4 header (0 when the file is missing or
// has none), Play runs a clock for that length, then the state turns END (or starts over when
// looping). Times are in milliseconds.
using System;
using System.IO;
using System.Text;
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
    public enum MEDIAPLAYER_STATE { NOT_READY, READY, PLAYING, STOPPED, END }

    public MEDIAPLAYER_STATE CurrentState = MEDIAPLAYER_STATE.NOT_READY;
    public string m_strFileName;
    private Texture texture = new Texture2D(2, 2);
    private float length;
    private float position;
    private bool loop;

    public void Load(string url)
    {
        m_strFileName = url;
        string path = url.StartsWith("file:///") ? url.Substring(8) : url;
        length = File.Exists(path) ? Mp4Length(path) : 0f;
        position = 0f;
        CurrentState = MEDIAPLAYER_STATE.READY;
    }

    public void SetLoop(bool loop) { this.loop = loop; }

    public void Play()
    {
        if (CurrentState != MEDIAPLAYER_STATE.NOT_READY)
            CurrentState = MEDIAPLAYER_STATE.PLAYING;
    }

    public void Stop()
    {
        if (CurrentState != MEDIAPLAYER_STATE.NOT_READY)
            CurrentState = MEDIAPLAYER_STATE.STOPPED;
        position = 0f;
    }

    public float GetDuration() { return length; }

    public int GetSeekPosition() { return (int)position; }

    public Texture GetVideoTexture() { return texture; }

    void Update()
    {
        if (CurrentState != MEDIAPLAYER_STATE.PLAYING)
            return;
        position += Time.deltaTime * 1000f;
        if (position >= length)
        {
            if (loop)
                position = 0f;
            else
                CurrentState = MEDIAPLAYER_STATE.END;
        }
    }

    // Duration over timescale of the 'mvhd' box inside 'moov', in milliseconds.
    private static float Mp4Length(string path)
    {
        using (BinaryReader r = new BinaryReader(File.OpenRead(path)))
        {
            long end = r.BaseStream.Length;
            while (r.BaseStream.Position + 8 <= end)
            {
                long start = r.BaseStream.Position;
                long size = BigEndian(r, 4);
                string type = Encoding.ASCII.GetString(r.ReadBytes(4));
                if (size == 1)
                    size = BigEndian(r, 8);
                else if (size == 0)
                    size = end - start;
                if (size < 8)
                    return 0f;
                if (type == "moov")
                {
                    end = Math.Min(start + size, end);
                    continue;
                }
                if (type == "mvhd")
                {
                    int version = r.ReadByte();
                    r.ReadBytes(version == 1 ? 19 : 11);
                    long timescale = BigEndian(r, 4);
                    long duration = BigEndian(r, version == 1 ? 8 : 4);
                    return timescale > 0 ? duration * 1000f / timescale : 0f;
                }
                r.BaseStream.Position = start + size;
            }
        }
        return 0f;
    }

    private static long BigEndian(BinaryReader r, int bytes)
    {
        long value = 0;
        for (int i = 0; i < bytes; i++)
            value = (value << 8) | r.ReadByte();
        return value;
    }
}
