using UnityEngine;

/// <summary>
/// Loads one file:// or http(s):// URL; the load starts when the task is created. Poll IsDone,
/// then read Error, or the result for the DataType asked for.
/// </summary>
public class DataLoadingTask
{
  public enum DataType
  {
    Text,
    Texture2D,
    AudioClip,
    AssetBundle,
    MovieTexture,
    Other
  }

  private readonly WWW _www;
  private readonly DataType _dataType;

  public DataLoadingTask(string url, DataType dataType)
  {
    _dataType = dataType;
    _www = new WWW(url);
  }

  public bool IsDone
  {
    get { return _www.isDone; }
  }

  public string Error
  {
    get { return _www.error; }
  }

  public string Text
  {
    get { return _www.text; }
  }

  public Texture2D Texture2D
  {
    get { return _dataType == DataType.Texture2D ? _www.texture : null; }
  }

  public AudioClip AudioClip
  {
    get { return _dataType == DataType.AudioClip ? _www.GetAudioClip() : null; }
  }

  public AssetBundle AssetBundle
  {
    get { return _dataType == DataType.AssetBundle ? _www.assetBundle : null; }
  }

  public MovieTexture MovieTexture
  {
    get { return _dataType == DataType.MovieTexture ? _www.movie : null; }
  }
}
