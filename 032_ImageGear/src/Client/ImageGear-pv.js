// The PageView control on the client: shows the page the server names (state id, the document identifier as a URL
// token, and pageNumberActual) from the image service (imageHandlerUrl) and, before the page posts back, writes its
// state as JSON into the hidden field named by clientSideState, which the server reads back (LoadClientViewerState).
// The server creates the control twice on its element: once from its script descriptor (settings:
// imageHandlerUrl, clientSideState, ...) and once from its state script (id, pageNumberActual, ...). The second
// creation gets the first control back, so both sets of properties land on one control.
ImageGear.Web.UI.PageView = function (element) {
    var existing = element.control;
    if (existing instanceof ImageGear.Web.UI.PageView) {
        Sys.Application.removeComponent(existing);
        return existing;
    }
    ImageGear.Web.UI.PageView.initializeBase(this, [element]);
};

ImageGear.Web.UI.PageView.prototype = {
    initialize: function () {
        ImageGear.Web.UI.PageView.callBaseMethod(this, 'initialize');
        var self = this;
        this._submitHandler = function () { self.saveState(); };
        var form = this.get_element().form || document.forms[0];
        if (form) $addHandler(form, 'submit', this._submitHandler);
        this._form = form;
        if (this._id && this._imageHandlerUrl) this.openPage();
    },

    updated: function () {
        ImageGear.Web.UI.PageView.callBaseMethod(this, 'updated');
        if (this._id && this._imageHandlerUrl) this.openPage();
    },

    dispose: function () {
        if (this._form && this._submitHandler) $removeHandler(this._form, 'submit', this._submitHandler);
        ImageGear.Web.UI.PageView.callBaseMethod(this, 'dispose');
    },

    openPage: function () {
        var self = this, element = this.get_element(), image = this._image;
        ImageGear.Web.UI.raise(this, 'pageOpening');
        if (!image) {
            image = this._image = document.createElement('img');
            image.onload = function () { ImageGear.Web.UI.raise(self, 'pageOpened'); };
            image.onerror = function () { ImageGear.Web.UI.raise(self, 'pageOpenFailed'); };
            element.appendChild(image);
        }
        image.src = ImageGear.Web.UI.pageImageUrl(this._imageHandlerUrl, ImageGear.Web.UI.decodeUrlToken(this._id),
                                                  this._pageNumberActual);
    },

    saveState: function () {
        var field = this._clientSideState && document.getElementsByName(this._clientSideState)[0];
        if (!field) return;
        var state = { id: this._id, pageNumberActual: this._pageNumberActual, fitType: this._fitType,
                      rotateAngle: this._rotateAngle, isMirrorSet: this._isMirrorSet };
        if (this._artContents !== undefined) state.artContents = this._artContents;
        field.value = Sys.Serialization.JavaScriptSerializer.serialize(state);
    }
};

ImageGear.Web.UI.PageView.registerClass('ImageGear.Web.UI.PageView', Sys.UI.Control);

ImageGear.Web.UI.addProperties(ImageGear.Web.UI.PageView, [
    'imageHandlerUrl', 'scrollBars', 'presentationQuality', 'mouseTool', 'magWindowHeight', 'magWindowWidth',
    'magnification', 'clientSideState', 'clientDebug', 'debugErrorDetails', 'isContextMenuEnabled',
    'vectorFormatsRendering', 'id', 'pageNumberActual', 'arIsOn', 'fitType', 'viewRectangle', 'rotateAngle',
    'isMirrorSet']);
// $create sets 'id' as the component id too: keep Sys.Component's id and the document id apart.
ImageGear.Web.UI.PageView.prototype.set_id = function (value) { this._id = value; };
ImageGear.Web.UI.PageView.prototype.get_id = function () { return this.get_element().id; };

ImageGear.Web.UI.addEvents(ImageGear.Web.UI.PageView, [
    'pageOpening', 'pageOpened', 'pageClosed', 'pageOpenFailed', 'artPageOpenFailed', 'mouseDown', 'mouseUp',
    'mouseMove', 'propertyChanged', 'markCreating', 'markAdded', 'markChanged', 'markRemoved', 'markReordered',
    'marksLoaded', 'markSelectionChanged', 'contextMenu']);

if (typeof(Sys) !== 'undefined') Sys.Application.notifyScriptLoaded();
