/*
 * Called by WebService once a queued request has finished, with the WebCall that made it.
 */

public delegate void WebServiceCallback(WebCall call);
