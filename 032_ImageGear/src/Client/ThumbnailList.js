// The thumbnail list on the client. ImGear.Web.UI.ThumbnailList holds the list's settings (the server's descriptor);
// each ThumbnailPage the server creates ($create(ImGear.Web.UI.ThumbnailPage, {id, documents: setDocuments([...])}))
// shows one thumbnail per bound document from the image service
// (imageServicePath/Document/{id}/Page/{n}/Image/Thumbnail/{width}/{height}) and tells the list's PageView
// (pageViewClientId) which page was chosen, its id a URL token as in the PageView's state.
ImGear.Web.UI.ThumbnailList = function (element) {
    ImGear.Web.UI.ThumbnailList.initializeBase(this, [element]);
};
ImGear.Web.UI.ThumbnailList.prototype = {
    initialize: function () { ImGear.Web.UI.ThumbnailList.callBaseMethod(this, 'initialize'); },
    dispose: function () { ImGear.Web.UI.ThumbnailList.callBaseMethod(this, 'dispose'); }
};
ImGear.Web.UI.ThumbnailList.registerClass('ImGear.Web.UI.ThumbnailList', Sys.UI.Control);

(function (type, properties, events) {
    for (var i = 0; i < properties.length; i++) {
        (function (name) {
            type.prototype['get_' + name] = function () { return this['_' + name]; };
            type.prototype['set_' + name] = function (value) { this['_' + name] = value; };
        })(properties[i]);
    }
    for (var j = 0; j < events.length; j++) {
        (function (name) {
            type.prototype['add_' + name] = function (handler) { this.get_events().addHandler(name, handler); };
            type.prototype['remove_' + name] = function (handler) { this.get_events().removeHandler(name, handler); };
        })(events[j]);
    }
})(ImGear.Web.UI.ThumbnailList,
   ['pageViewClientId', 'clientDebug', 'clientDebugErrorLevel', 'useDefaultStyling', 'layout',
    'thumbnailSelectionMode', 'thumbnailCaptionFormat', 'thumbnailBorderColor', 'thumbnailBorderWidth',
    'thumbnailWidth', 'thumbnailHeight', 'xSpacing', 'ySpacing', 'thumbnailBackgroundColor',
    'thumbnailSelectedBackgroundColor', 'artDataServicePath', 'clientListState'],
   ['mouseDown', 'mouseUp', 'propertyChanged', 'addPageFailed', 'pageSelectionChanged']);

// The documents the server binds, as it writes them in the ThumbnailPage's creation script.
function setDocuments(documents) {
    return documents;
}

ImGear.Web.UI.ThumbnailPage = function (element) {
    ImGear.Web.UI.ThumbnailPage.initializeBase(this, [element]);
    this._documents = [];
};
ImGear.Web.UI.ThumbnailPage.prototype = {
    get_documents: function () { return this._documents; },
    set_documents: function (value) { this._documents = value || []; },

    initialize: function () {
        ImGear.Web.UI.ThumbnailPage.callBaseMethod(this, 'initialize');
        for (var i = 0; i < this._documents.length; i++) {
            if (this._documents[i]) this.addThumbnail(this._documents[i]);
        }
    },

    addThumbnail: function (doc) {
        var list = doc.thumbnailListId ? $find(doc.thumbnailListId) : null;
        var width = (list && list.get_thumbnailWidth()) || 100, height = (list && list.get_thumbnailHeight()) || 100;
        var pageNumber = doc.pageNumber || 0;
        var image = document.createElement('img');
        image.alt = doc.pageCaption || doc.documentCaption || '';
        image.src = doc.imageServicePath + '/Document/' + encodeURIComponent(doc.documentIdentifier) + '/Page/' +
                    pageNumber + '/Image/Thumbnail/' + width + '/' + height;
        image.onerror = function () {
            if (list) { var h = list.get_events().getHandler('addPageFailed'); if (h) h(list, Sys.EventArgs.Empty); }
        };
        image.onclick = function () {
            var view = list && list.get_pageViewClientId() ? $find(list.get_pageViewClientId()) : null;
            if (view) {
                view.set_id(ImageGear.Web.UI.encodeUrlToken(doc.documentIdentifier));
                view.set_pageNumberActual(pageNumber);
                view.openPage();
            }
            if (list) { var h = list.get_events().getHandler('pageSelectionChanged'); if (h) h(list, Sys.EventArgs.Empty); }
        };
        this.get_element().appendChild(image);
    }
};
ImGear.Web.UI.ThumbnailPage.registerClass('ImGear.Web.UI.ThumbnailPage', Sys.UI.Control);

if (typeof(Sys) !== 'undefined') Sys.Application.notifyScriptLoaded();
