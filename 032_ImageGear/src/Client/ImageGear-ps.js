// Shared client code of the PageView control (the first script it registers): the namespace, the page image
// address of the image service (ImageGearService.svc: /Document/{id}/Page/{n}/Image/Full), the document identifier
// to and from the URL token the server's state carries as id, and the accessors the server's descriptor and state
// properties are set through ($create calls set_<name> for each).
Type.registerNamespace('ImageGear.Web.UI');

ImageGear.Web.UI.pageImageUrl = function (serviceUrl, id, pageNumber) {
    return serviceUrl + '/Document/' + encodeURIComponent(id) + '/Page/' + (pageNumber || 0) + '/Image/Full';
};

// As EncodingHelper.EncodeUrlToken/DecodeUrlToken: the identifier's UTF-16 units, low byte first, in base64 with
// '-' and '_' for '+' and '/', the '=' padding dropped and its count written last.
ImageGear.Web.UI.encodeUrlToken = function (text) {
    var bytes = '';
    for (var i = 0; i < text.length; i++) bytes += String.fromCharCode(text.charCodeAt(i) & 255, text.charCodeAt(i) >> 8);
    var data = window.btoa(bytes), pad = data.length - data.replace(/=+$/, '').length;
    return data.substr(0, data.length - pad).replace(/\+/g, '-').replace(/\//g, '_') + pad;
};

ImageGear.Web.UI.decodeUrlToken = function (token) {
    var pad = +token.charAt(token.length - 1), text = '';
    var bytes = window.atob(token.slice(0, -1).replace(/-/g, '+').replace(/_/g, '/') + '=='.substr(0, pad));
    for (var i = 0; i + 1 < bytes.length; i += 2) text += String.fromCharCode(bytes.charCodeAt(i) + 256 * bytes.charCodeAt(i + 1));
    return text;
};

ImageGear.Web.UI.addProperties = function (type, names) {
    for (var i = 0; i < names.length; i++) {
        (function (name) {
            var field = '_' + name;
            type.prototype['get_' + name] = function () { return this[field]; };
            type.prototype['set_' + name] = function (value) { this[field] = value; };
        })(names[i]);
    }
};

ImageGear.Web.UI.addEvents = function (type, names) {
    for (var i = 0; i < names.length; i++) {
        (function (name) {
            type.prototype['add_' + name] = function (handler) { this.get_events().addHandler(name, handler); };
            type.prototype['remove_' + name] = function (handler) { this.get_events().removeHandler(name, handler); };
        })(names[i]);
    }
};

ImageGear.Web.UI.raise = function (component, name, args) {
    var handler = component.get_events().getHandler(name);
    if (handler) handler(component, args || Sys.EventArgs.Empty);
};

if (typeof(Sys) !== 'undefined') Sys.Application.notifyScriptLoaded();
