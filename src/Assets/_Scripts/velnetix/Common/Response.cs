/*
 * Carries one web request's id, uri, outcome and parsed data, plus the callback that call() hands
 * the response to.
 */
using System;
using System.Collections.Generic;

public class Response {
    public enum Status { Request, Ok, Fail, Error }

    public int id;
    public string uri;
    public Status status;
    public string message;
    public int error_code;
    public int http_error_code;
    public Dictionary<string, object> data;
    public string postData;
    public int ignoreAfterProc;

    private Action<Response> callback;

    public Response(int id, string uri, Action<Response> callback, int ignoreAfterProc, string postData) {
        this.id = id;
        this.uri = uri;
        this.callback = callback;
        this.ignoreAfterProc = ignoreAfterProc;
        this.postData = postData;
    }

    // "HTTP/1.1 503 Service Unavailable" -> 503
    public void procHttpError(string statusLine) {
        // Example: "HTTP/1.1 503 Service Unavailable" gives parts[1] = "503". Otherwise the whole
        // line is parsed, so "404" gives 404 and anything else leaves 0.
        string[] parts = statusLine.Split(' ');
        int code = 0;
        if (parts.Length > 1 && int.TryParse(parts[1], out code)) {
            http_error_code = code;
        } else {
            int.TryParse(statusLine, out http_error_code);
        }
    }

    public void call() {
        // With a null callback, call() does nothing.
        if (callback != null) {
            callback(this);
        }
    }
}
