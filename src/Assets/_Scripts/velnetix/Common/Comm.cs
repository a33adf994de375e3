/*
 * Sends HTTP requests to the game server and image host through Unity's WWW coroutines, and keeps
 * one shared cookie jar across all calls. init must run first to store the MonoBehaviour that
 * hosts the coroutines, and initUrl sets the base addresses. request builds a Response, registers
 * it by id and starts call. call sends the request with the stored cookies, captures any new
 * Set-Cookie headers, and parses the XML reply through GameData.procXml before handing the
 * Response to its callback. Failures become maintenance, error or retry popups, and isReturnProc
 * keeps a single such popup open until returnTitle clears it. requestWeb does the same for images
 * through callImage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using System.Xml;
using UnityEngine;

public class Comm {
    private static bool isInit = false;

    private static MonoBehaviour mb;
    public static string url;
    public static string imageUrl;

    /// <summary>
    /// Handle to WWW's raw header text, which procSetCookie reads. The responseHeaders dictionary
    /// holds one value per name, so several Set-Cookie lines can only be seen in the raw text.
    /// </summary>
    private static PropertyInfo wwwHeaderStringProperty;

    /// <summary>
    /// Maps each cookie name to its latest value, merged from every reply. cookieString is the
    /// joined form sent back as the COOKIE header, and it stays null until a cookie arrives.
    /// </summary>
    private static Dictionary<String, String> cookieDict = new Dictionary<String, String>();
    private static String cookieString = null;

    /// <summary>
    /// Holds every Response created here, keyed by its Counter id.
    /// </summary>
    private static Dictionary<int, Response> resDict;

    /// <summary>
    /// Set when a failure popup is shown, so later failing requests don't stack more popups on top
    /// of it; returnTitle resets it.
    /// </summary>
    public static bool isReturnProc = false;

    // =========================================================
    // init
    // =========================================================
    public static void init(MonoBehaviour mb) {
        Comm.mb = mb;

        // A repeat init starts over with an empty table.
        resDict = new Dictionary<int, Response>();

        // so sad, I can't find this method by any other way
        wwwHeaderStringProperty = typeof (WWW).GetProperty("responseHeadersString", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        
        isInit = true;
    }

    public static void initUrl(String url){
        Comm.url = url;
        // Image paths use the same base with every "game/" segment removed, e.g. "base/game/"
        // gives "base/".
        Comm.imageUrl = url.Replace ("game/", string.Empty);
    }

    public static bool isAlive() {
        return isInit;
    }

    // =========================================================
    // request
    // =========================================================
    public static void request(String action, String param, System.Action<Response> cb, int ignoreAfterProc = 1, String postData = null) 
    {
        
        // The address is url + action, plus "?" and param when param is not null; an empty param
        // still adds a bare "?".
        StringBuilder sb = new StringBuilder();
        sb.Append(url).Append(action);
        if (param != null) {
            sb.Append("?").Append(param);
        }
        
        // With ignoreAfterProc above zero, the default, failures open popups. With zero, failures
        // are left to the caller as handled in call.
        Response res = new Response(Counter.next("comm"), sb.ToString(), cb, ignoreAfterProc, postData);
        resDict[res.id] = res;
        
        StringBuilder sbLog = new StringBuilder();
        sbLog.Append("[Comm #").Append(res.id).Append(" request] ").Append(res.uri);
        Log.i(sbLog.ToString());
        
        // The request runs asynchronously, so cb fires later from call and never before this
        // method returns.
        mb.StartCoroutine (call (res));
    }
        
    public static void requestWeb(String imgUrl, System.Action<Response, object, string> cb, object imgObj, string key) 
    {
        StringBuilder sb = new StringBuilder();
        sb.Append(imageUrl).Append(imgUrl);

        // No callback and ignoreAfterProc 0: completion is reported only through the cb passed to
        // callImage.
        Response res = new Response(Counter.next("comm"), sb.ToString(), null, 0, null);
        resDict[res.id] = res;
        
        StringBuilder sbLog = new StringBuilder();
        sbLog.Append("[Comm #").Append(res.id).Append(" request] ").Append(res.uri);
        Log.i(sbLog.ToString());

        mb.StartCoroutine (callImage (res, imgObj, cb, key));
    }
    
    /// <summary>
    /// Re-sends the same Response object, keeping its id, uri, post data and callback.
    /// </summary>
    public static void requestRetry(Response res) {
        mb.StartCoroutine (call (res));
    }
    
    // =========================================================
    // proc
    // =========================================================
    private static IEnumerator call (Response res) {
        
        Stopwatch stopWatch = new Stopwatch();
        stopWatch.Start();
        
        // A null body makes WWW send a GET; otherwise the UTF-8 post data is sent as a POST. The
        // header dictionary stays null until a cookie has been received.
        WWW www = new WWW (res.uri, (res.postData == null ? null : System.Text.Encoding.UTF8.GetBytes(res.postData)), getHeaderDict());
        res.status = Response.Status.Request;
        
        yield return www;
        // Cookies are taken from every reply, failed ones included, before any branch can exit.
        procSetCookie (www);
               
        StringBuilder sbLog = new StringBuilder();
        if (www.error == null) {
            res.status = Response.Status.Ok;
            sbLog.Append("[Comm #").Append(res.id).Append(" ok ").Append(stopWatch.ElapsedMilliseconds).Append("ms]");
            Log.i(sbLog.ToString());
            
            XmlDocument xml = new XmlDocument();
            // With the resolver disabled, the parser does not fetch external DTDs or entities
            // named in the reply.
            xml.XmlResolver = null;
            xml.LoadXml(www.text);
            // procXml may turn an Ok response into Error when the reply carries a failing message
            // element; res.call still runs in that case.
            GameData.procXml(res, xml);
        } 
        else {
            res.status = Response.Status.Fail;
            res.message = www.error;
            
            sbLog.Append("[Comm #").Append(res.id).Append(" error ").Append(stopWatch.ElapsedMilliseconds).Append("ms] ").Append(res.message);
            Log.i(sbLog.ToString());

            // When reply headers exist, the server answered with an error status. When there are
            // none, the retry path in the else branch is taken.
            if(www.responseHeaders.Count > 0)
            {
                if (res.ignoreAfterProc > 0)
                {
                    // The STATUS header holds the status line. Without it, the coroutine ends with
                    // no popup and no callback.
                    string err_code = www.responseHeaders["STATUS"];
                                      
                    if(err_code == null || err_code.Length <= 0)
                    {
                        www.Dispose();
                        yield break;
                    }
                    
                    // procHttpError fills http_error_code from that line, and the switch uses it
                    // to pick the popup.
                    res.procHttpError(err_code);

                    switch(res.http_error_code)
                    {
                        // A 503 shows a hard-coded message text instead of a localized key, then
                        // returns to the title on confirm.
                        case 503:    //					관리화면
                            www.Dispose();

                            if (! isReturnProc)
                            {
                                isReturnProc = true;
                                GameView.removeLoading();

                                GameView.loadPopupSimple("Base", L.@get("ID_POPUP_DEFENCE_MSG_AP_POPUP_HEADER"), "メンテナンス時間です。", new System.Action(Comm.returnTitle));
                            }
                            yield break;
                        case 401:         //미인증
                        case 404:            //View가 존재하지 않는 경우
                        case 500:            //서버오류 (PHP 에러 등)
                        case 409:            //Token 불일치
                        // Every other code, listed or not, shows the localized connection error
                        // and also returns to the title.
                        default:
                            www.Dispose();

                            if (! isReturnProc)
                            {
                                isReturnProc = true;
                                GameView.removeLoading();
                                GameView.loadPopupSimple("Base", L.@get("ID_POPUP_DEFENCE_MSG_AP_POPUP_HEADER"), L.@get("ID_COMMON_HTTP_MSG_ERROR_CONNECT_NO_SERVER"), new System.Action(Comm.returnTitle));
                            }

                            yield break;
                    }
                }
            }
            else 
            {
                // With no headers, a popup-enabled request offers a retry with this same Response.
                // With ignoreAfterProc 0, the coroutine ends silently and cb never fires.
                if (res.ignoreAfterProc > 0)
                {
                    www.Dispose();

                    if(! isReturnProc)
                    {
                        isReturnProc = true;
                        GameView.removeLoading();
                        
                        GameView.showRetryPopup(res);
                    }

                    yield break;
                }
                
                www.Dispose();
                yield break;
            }
        }
        
        // This point is reached on success. It is also reached on an HTTP error with headers when
        // ignoreAfterProc is 0, so cb then sees status Fail.
        www.Dispose();
        res.call ();
    }

    public static void returnTitle()
    {
        // Re-enables failure popups before the title scene loads.
        isReturnProc = false;
        SceneControl.closeCurLoadTitle();
    }

    /// <summary>
    /// Image counterpart of call, with no popups. cb always receives res, imgObj and key back. On
    /// success data["image"] holds the downloaded texture; on failure status is Fail and message
    /// holds the error.
    /// </summary>
    private static IEnumerator callImage (Response res, object imgObj, System.Action<Response, object, string> cb, string key) {
        
        Stopwatch stopWatch = new Stopwatch();
        stopWatch.Start();
        
        WWW www = new WWW (res.uri, (byte[])null, getHeaderDict());
        res.status = Response.Status.Request;
        
        yield return www;
        procSetCookie (www);
        
        StringBuilder sbLog = new StringBuilder();
        if (www.error == null) {
            res.status = Response.Status.Ok;
            sbLog.Append("[Comm #").Append(res.id).Append(" ok ").Append(stopWatch.ElapsedMilliseconds).Append("ms]");
            Log.i(sbLog.ToString());
            
            XmlDocument xml = new XmlDocument();
            res.data = new Dictionary<string, System.Object>();
            res.data.Add("image", www.texture);
        } 
        else {
            res.status = Response.Status.Fail;
            res.message = www.error;
            
            sbLog.Append("[Comm #").Append(res.id).Append(" error ").Append(stopWatch.ElapsedMilliseconds).Append("ms] ").Append(res.message);
            Log.i(sbLog.ToString());
        }
        
        www.Dispose();
        cb (res, imgObj, key);
    }

    private static Dictionary<string, string> getHeaderDict() {
        if (cookieString == null) {
            return null;
        }
        Dictionary<string, string> dict = new Dictionary<string, string>();
        dict.Add("COOKIE", cookieString);
        return dict;
    }

    private static void procSetCookie(WWW www) {
        if (!www.responseHeaders.ContainsKey("SET-COOKIE")) {
            return;
        }

        // Splits the raw header block into lines. Only lines starting with "Set-Cookie" are used,
        // and the match is case-sensitive.
        String[] strAry = ((String)wwwHeaderStringProperty.GetValue(www, null))
                          .Split(new String[] {"\r\n", "\n"}, StringSplitOptions.RemoveEmptyEntries);
        
        foreach (String str in strAry) {
            if (!str.StartsWith("Set-Cookie")) {
                continue;
            }
            // "Set-Cookie: cookie=1;"
            String cookie = str.Substring(str.IndexOf(' ') + 1);
            // cookie=1;
            int semi = cookie.IndexOf(';');
            // Attributes after the first ';', such as path or expiry, are dropped, so only the
            // name and value are stored.
            if (semi >= 0) {
                cookie = cookie.Substring(0, semi);
            }
            // cookie=1
            int i = cookie.IndexOf('=');
            String key = cookie.Substring(0, i);
            // cookie
            String val = cookie.Substring(i + 1);
            // 1

            if (cookieDict.ContainsKey(key)) {
                // A later value for the same name replaces the earlier one; nothing here removes a
                // cookie.
                cookieDict[key] = val;
            } else {
                cookieDict.Add(key, val);
            }
        }

        // Rebuilds the header text from all stored cookies, e.g. {sid: abc, lang: ko} gives
        // "sid=abc; lang=ko".
        StringBuilder sb = new StringBuilder();
        foreach (String key in cookieDict.Keys) {
            if (sb.Length > 0) {
                sb.Append("; ");
            }
            sb.Append(key).Append("=").Append(cookieDict[key]);
        }

        if (sb.Length == 0) {
            cookieString = null;
        } else {
            cookieString = sb.ToString();
        }
    }
    
    // =========================================================
    // util
    // =========================================================
    public static string makeParam(params System.Object[] data) {
        if (data == null || data.Length <= 0) {
            return string.Empty;
        }
        
        StringBuilder sb = new StringBuilder();
        int r, l = data.Length;
        
        for (r = 0; r < l; r +=2) {
            if (r > 0) {
                sb.Append("&").Append(data [r] as string).Append("=").Append(System.Convert.ToString(data[r+1]));
            } else {
                sb.Append(data [r] as string).Append("=").Append(System.Convert.ToString(data[r+1]));
            }
        }
        return sb.ToString();
    }
}
