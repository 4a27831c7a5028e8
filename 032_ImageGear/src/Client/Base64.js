// Base64 of Unicode text (UTF-8 bytes), for the thumbnail list's client.
var Base64 = {
    encode: function (text) { return window.btoa(unescape(encodeURIComponent(text))); },
    decode: function (data) { return decodeURIComponent(escape(window.atob(data))); }
};
if (typeof(Sys) !== 'undefined') Sys.Application.notifyScriptLoaded();
