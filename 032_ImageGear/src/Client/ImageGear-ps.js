// Shared client code of the PageView control (the first script it registers): the namespace, the page image
// address of the image service (ImageGearService.svc: /Document/{id}/Page/{n}/Image/Full) and the accessors the
// server's descriptor and state properties are set through ($create calls set_<name> for each).
Type.registerNamespace('ImageGear.Web.UI');

ImageGear.Web.UI.pageImageUrl = function (serviceUrl, id, pageNumber) {
    return serviceUrl + '/Document/' + encodeURIComponent(id) + '/Page/' + (pageNumber || 0) + '/Image/Full';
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
