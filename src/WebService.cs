/*
 * Queues web requests made through the static Call overloads and finishes them from the frame
 * loop. Each overload prefixes a leading-slash URL with the configured server. It then builds a
 * WWW request, either with JSON headers added where absent or as a cached bundle download keyed by
 * version. The request is wrapped in a WebCall with the callback, tag and timeout and appended to
 * one shared static list. UpdateCalls, run by Update every frame, walks that list, invokes the
 * callback of each finished request, then disposes and removes it.
 */
using UnityEngine;
using System.Collections.Generic;
using Inspector;


/// <summary>
/// Pairs one request with its callback, caller tag and timeout; the instance itself is what the
/// callback receives.
/// </summary>
public class WebCall
{
  private WWW www;
  private WebServiceCallback callback;
  private object tag;
  public float timeout;
  /// <summary>
  /// Accumulates Time.deltaTime in UpdateCalls only while timeout is positive, so with the default
  /// zero it stays at 0.
  /// </summary>
  public float timer;
  public WebCall(
      WWW www, 
      WebServiceCallback callback)
    : this(www, callback, null, 0) { }

  public WebCall(
      WWW www,
      WebServiceCallback callback, 
      object tag,
      float timeout = 0)
  {
    this.www = www;
    this.callback = callback;
    this.tag = tag;
    this.timeout = timeout;
    this.timer = 0f;
  }

  public WWW WWW { get { return this.www; } }
  public WebServiceCallback Callback { get { return this.callback; } }
  public object Tag { get { return this.tag; } }

  public bool CheckCall()
  {
    // True when the request's error text is null or empty.
    return !string.IsNullOrEmpty(www.error) ? false : true;
  }
}

[ExecuteInEditMode]
[AdvancedInspector]
public class WebService : Manager<WebService>
{
  #region events
  #endregion

  #region public vars
  #endregion

  #region private vars
  [Inspect]
  [SerializeField]
  string server = string.Empty;
  [SerializeField]
  [Inspect]
  string localServer = string.Empty;

  #endregion


  #region static api
  /// <summary>
  /// Shared by every overload; UpdateCalls is the only place entries leave it.
  /// </summary>
  static List<WebCall> calls = new List<WebCall>();

  public static void Call(
      string url,
      float timeout = 0)
  {
    // The cast selects the header overload, since a bare null would also match the WWWForm
    // parameter types.
    Call(url, (Dictionary<string,string>)null, null, null, null, timeout);
  }

  public static void Call(string url,
      byte[] data,
      float timeout = 0)
  {
    Call(url, null, data, null, null, timeout);
  }

  public static void Call(string url,
    Dictionary<string,string> header,
    byte[] data,
    float timeout = 0)
  {
    Call(url, header, data, null, null, timeout);
  }

  public static void Call(string url,
      WebServiceCallback callback, 
      object tag = null,
      float timeout = 0)
  {
    Call(url, (Dictionary<string,string>)null, null, callback, tag, timeout);
  }

  public static void Call(string url,
      byte[] data,
      WebServiceCallback callback, 
      object tag = null,
      float timeout = 0)
  {
    Call(url, null, data, callback, tag, timeout);
  }

  public static void Call(string url,
    Dictionary<string,string> header,
    WebServiceCallback callback, 
    object tag = null,
    float timeout = 0)
  {
    Call(url, header, null, callback, tag, timeout);
  }


  public static WWW Call(string url, 
      Dictionary<string,string> header,
      byte[] data,
      WebServiceCallback callback, 
      object tag,
      float timeout = 0)
  {
    // Plain concatenation: server "host" plus "/users" gives "host/users", and no separator is
    // added or removed.
    if(url.StartsWith("/"))
    {
      url = Instance.server + url;
    }

    if (header == null)
    {
      header = new Dictionary<string, string>();
    }
    
    // Caller-supplied Accept and Content-Type are kept; defaults only fill gaps, and a caller's
    // dictionary is changed in place.
    if(!header.ContainsKey("Accept")){
      header.Add("Accept", "application/json");
    }
    if(!header.ContainsKey("Content-Type")){
      header.Add("Content-Type", "application/json");
    }

    WWW www = new WWW(url, data, header);

    calls.Add(new WebCall(www, callback, tag, timeout));

    return www;
  }

  public static WWW Call(string url, 
      WWWForm form,
      WebServiceCallback callback, 
      object tag,
      float timeout = 0)
  {
    if(url.StartsWith("/"))
    {
      url = Instance.server + url;
    }
    Dictionary<string,string> header = form.headers;
    
    if(!header.ContainsKey("Accept")){
      header.Add("Accept", "application/json");
    }
    if(!header.ContainsKey("Content-Type")){
      header.Add("Content-Type", "application/json");
    }
    
    WWW www = new WWW(url, form);
    WebCall call = new WebCall(www, callback, tag, timeout);
    calls.Add(call);

    return www;
  }

  public static WWW Call(string url, 
      WWWForm form, 
      Dictionary<string,string> header,
      WebServiceCallback callback, 
      object tag,
      float timeout = 0)
  {
    if(url.StartsWith("/"))
    {
      url = Instance.server + url;
    }
    
    // The given header dictionary is passed unchanged, with no JSON defaults added.
    WWW www = new WWW(url, form.data, header);

    calls.Add(new WebCall(www, callback, tag, timeout));

    return www;
  }  

  public static WWW Call(string url, 
      int version,
      WebServiceCallback callback, 
      object tag,
      float timeout = 0)
  {
    if(url.StartsWith("/"))
    {
      url = Instance.server + url;
    }
    
    // Returns the cached copy when this URL is already cached at this version, otherwise downloads
    // and caches it.
    WWW www = WWW.LoadFromCacheOrDownload(url, version);

    calls.Add(new WebCall(www, callback, tag, timeout));

    return www;
  }  

  public static WWW Call(string url, 
      int version,
      uint crc,
      WebServiceCallback callback, 
      object tag,
      float timeout = 0)
  {
    if(url.StartsWith("/"))
    {
      url = Instance.server + url;
    }
    
    // Same as the version overload, with the crc also passed to the load.
    WWW www = WWW.LoadFromCacheOrDownload(url, version, crc);
    
    calls.Add(new WebCall(www, callback, tag, timeout));
    
    return www;
  }

  void Update()
  {
    UpdateCalls();
  }

  public static void UpdateCalls()
  {
    // Iterates backward so RemoveAt does not shift entries that have not been visited yet.
    for (int i = calls.Count - 1; i >= 0; i--)
    {
      if(calls[i].timeout > 0)
      {
        calls[i].timer += Time.deltaTime;
      }

      if(calls[i].WWW.isDone)
      {
        // The finally block disposes and removes the call even if the callback throws, so a
        // failing callback is never run again on later frames.
        try
        {
          if(calls[i].Callback != null)
          {
            calls[i].Callback(calls[i]);
          }
        }
        finally
        {
          calls[i].WWW.Dispose();
          calls.RemoveAt(i);
        }
      }
    }
  }
  #endregion
}
