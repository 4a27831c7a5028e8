/*
 * Holds a DGN drawing for display. The drawing is loaded from a stream or from an existing
 * database, and the page tracks which model, view group and view are active. Every Teigha call is
 * made while holding the shared CADSettings.A lock and, in most methods, inside a
 * MemoryTransaction that is stopped in a finally block. The active model, group and view IDs are
 * first set by SetDefaultModelView. The public setters then replace them, and most setters call
 * ResetDevices so that SetupDevice rebuilds the draw context from the new IDs.
 */
using System;
using System.Collections;
using System.IO;

using Teigha.Core;
using Teigha.TG;
using ImageGear.Core;

namespace ImageGear.Formats.CAD
{
    public class ImGearDGNPage : ImGearCADPage
    {
        /// <summary>
        /// Database that every model, view-group and view ID below belongs to.
        /// </summary>
        OdDgDatabase _pDatabase;
        /// <summary>
        /// Draw context built by DgSetupContext for the active view; SetupDevice uses it and
        /// rebuilds it only when reset is true.
        /// </summary>
        OdGiContextForDgDatabase _pDgModelDrawContext;
        /// <summary>
        /// Active view group; the view lookups by name or index only search inside this group.
        /// </summary>
        OdDgElementId _pGroupId;
        OdDgElementId _pModelId;
        OdDgElementId _pViewId;


        /// <summary>
        /// Constructs from file
        /// </summary>
        internal ImGearDGNPage(global::A.VDB source, global::A.CADSettings lockObject)
            : base(lockObject)
        {
            // 256 entries, filled from the database's current color table; SetupDevice later
            // overwrites the last entry with the model background.
            palette = new uint[256];
            _pDatabase = CreateDatabase(source.FB, lockObject.R);
            OdDgColorTable.currentPalette(_pDatabase).CopyTo(palette, 0);
            // The first active model, group and view are chosen without resetting devices, because
            // the renderer is attached only on the next line.
            SetDefaultModelView(false);
            SetRenderer(renderer);
            Camera.ZoomExtents(true);
        }


        /// <summary>
        /// Constructs from memory
        /// </summary>
        internal ImGearDGNPage(OdDgDatabase pdatabase, global::A.CADSettings lockObject)
            : base(lockObject)
        {
            // GetTempFileName creates an empty file. The given database is written to it and read
            // back through CreateDatabase, so this page gets a database loaded from that file. The
            // file is then deleted.
            string file = System.IO.Path.GetTempFileName();
            pdatabase.writeFile(file);
            _pDatabase = CreateDatabase(file, lockObject.R);
            if (System.IO.File.Exists(file))
                System.IO.File.Delete(file);
            SetDefaultModelView(false);
            SetRenderer(renderer);
            Camera.ZoomExtents(true);
        }


        OdDgDatabase CreateDatabase(string file, OdExDgnHostAppServices hostAppSevices)
        {
            // The extended services object is held as the base host-services type, and readFile is
            // called on it.
            OdDgHostAppServices hostApp = hostAppSevices;
            return hostApp.readFile(file);
        }


        OdDgDatabase CreateDatabase(System.IO.Stream stream, OdExDgnHostAppServices hostAppSevices)
        {
            string temp = System.IO.Path.GetTempFileName();
            // FileMode.Open works because GetTempFileName has already created the file.
            System.IO.FileStream fs = new System.IO.FileStream(temp, System.IO.FileMode.Open);
            const int bufLen = 2048;
            Byte[] buffer = new Byte[bufLen];
            // The data is copied in 2048-byte chunks until Read returns 0. For example, a
            // 5000-byte stream is copied as 2048, then 2048, then 904 bytes.
            int bytesRead = stream.Read(buffer, 0, bufLen);

            while (bytesRead > 0)
            {
                fs.Write(buffer, 0, bytesRead);
                bytesRead = stream.Read(buffer, 0, bufLen);
            }
            // The data is flushed to disk before readFile opens the same path; the stream is
            // disposed only after reading, and then the file is deleted.
            fs.Flush();

            OdDgDatabase result = CreateDatabase(temp, hostAppSevices);
            fs.Dispose();
            if (System.IO.File.Exists(temp))
                System.IO.File.Delete(temp);
            return result;
        }


        public void
        SetDefaultModelView()
        {
            // The public form resets devices, so output picks up the default model and view.
            SetDefaultModelView(true);
        }


        public string[] GetViews()
        {
            // The lock serializes Teigha access with every other method that takes CADSettings.A.
            lock (global::A.CADSettings.A)
            {
                MemoryTransaction mt = MemoryManager.GetMemoryManager().StartTransaction();
                try
                {
                    ArrayList views = new ArrayList();
                    // Only views of the active group are listed, in iterator order.
                    OdDgElementIterator pIter = ((OdDgViewGroup)_pGroupId.safeOpenObject()).createIterator();
                    while (!pIter.done())
                    {
                        OdDgView pView = (OdDgView)pIter.item().safeOpenObject();
                        views.Add(pView.getName());
                        pIter.step();
                    }
                    return (string[])views.ToArray(typeof(string));
                }
                finally
                {
                    MemoryManager.GetMemoryManager().StopTransaction(mt);
                }
            }
        }


        public string
        GetActiveViewName()
        {
            string viewName;
            lock (global::A.CADSettings.A)
            {
                MemoryTransaction mt = MemoryManager.GetMemoryManager().StartTransaction();
                try
                {
                    // Opens the stored active view ID on each call, so the result follows the
                    // latest SetActiveView or SetActiveViewGroup.
                    OdDgView pView = (OdDgView)_pViewId.safeOpenObject();
                    viewName = pView.getName();
                }
                finally
                {
                    MemoryManager.GetMemoryManager().StopTransaction(mt);
                }
            }
            return viewName;
        }


        public int
        GetActiveViewIndex()
        {
            int index;
            lock (global::A.CADSettings.A)
            {
                MemoryTransaction mt = MemoryManager.GetMemoryManager().StartTransaction();
                try
                {
                    OdDgView pView = (OdDgView)_pViewId.safeOpenObject();
                    index = pView.getIndex();
                }
                finally
                {
                    MemoryManager.GetMemoryManager().StopTransaction(mt);
                }
            }
            return index;
        }


        public void SetActiveView(string viewName)
        {
            if (viewName == null)
            {
                // A null name is rejected before any lock or transaction is taken.
                ImGearException.ThrowError(ImGearErrorCodes.IMG_ERR_BAD_VIEW_NAME, global::A.KSD.B(34504));
            }

            lock (global::A.CADSettings.A)
            {
                MemoryTransaction mt = MemoryManager.GetMemoryManager().StartTransaction();
                try
                {
                    OdDgElementIterator pIter = ((OdDgViewGroup)_pGroupId.safeOpenObject()).createIterator();
                    while (!pIter.done())
                    {
                        OdDgView pView = (OdDgView)pIter.item().safeOpenObject();
                        // The first view in the active group whose name matches exactly wins. The
                        // old ID is disposed before the iterator's current item replaces it.
                        if (pView.getName() == viewName)
                        {
                            if (_pViewId != null)
                                _pViewId.Dispose();
                            _pViewId = pIter.item();
                            return;
                        }
                        pIter.step();
                    }
                    // This point is reached only when no view matches, so the error message
                    // includes the requested name.
                    string error = String.Format(global::A.KSD.B(34555), viewName);
                    ImGearException.ThrowError(ImGearErrorCodes.IMG_ERR_BAD_VIEW_NAME, error);
                }
                finally
                {
                    MemoryManager.GetMemoryManager().StopTransaction(mt);
                    // ResetDevices runs in finally, so it runs both after a successful switch and
                    // after the not-found error is thrown.
                    ResetDevices();
                }
            }
        }


        public void SetActiveView(int index)
        {
            SetActiveView(index, true);
        }


        void SetActiveView(int index, bool reset)
        {
            // Indexes 0 to 7 are accepted; anything else raises the bad view name error.
            if (index < 0 || index > 7)
                ImGearException.ThrowError(ImGearErrorCodes.IMG_ERR_BAD_VIEW_NAME, global::A.KSD.B(34618));

            lock (global::A.CADSettings.A)
            {
                MemoryTransaction mt = MemoryManager.GetMemoryManager().StartTransaction();
                try
                {
                    OdDgElementIterator pIter = ((OdDgViewGroup)_pGroupId.safeOpenObject()).createIterator();
                    while (!pIter.done())
                    {
                        // Views are matched by their stored index, not by their position in the
                        // iterator. If no view in the group has the index, the method returns with
                        // the active view unchanged.
                        if (((OdDgView)pIter.item().safeOpenObject()).getIndex() == index)
                        {
                            if (_pViewId != null)
                                _pViewId.Dispose();
                            _pViewId = pIter.item();
                            return;
                        }
                        pIter.step();
                    }
                }
                finally
                {
                    MemoryManager.GetMemoryManager().StopTransaction(mt);
                    // Internal callers pass false when they reset devices themselves or do not
                    // want a reset.
                    if (reset)
                        ResetDevices();
                }
            }
        }


        public string[]
        GetViewGroups()
        {
            lock (global::A.CADSettings.A)
            {
                MemoryTransaction mt = MemoryManager.GetMemoryManager().StartTransaction();
                try
                {
                    ArrayList viewGroups = new ArrayList();
                    // Lists every view group in the database, not only the active one.
                    OdDgElementIterator pIterator = _pDatabase.getViewGroupTable().createIterator();
                    while (!pIterator.done())
                    {
                        OdDgViewGroup pGroup = (OdDgViewGroup)pIterator.item().safeOpenObject();
                        viewGroups.Add(pGroup.getName());
                        pIterator.step();
                    }
                    return (string[])viewGroups.ToArray(typeof(string));
                }
                finally
                {
                    MemoryManager.GetMemoryManager().StopTransaction(mt);
                }
            }
        }


        public string
        GetActiveViewGroup()
        {
            string viewName;
            lock (global::A.CADSettings.A)
            {
                MemoryTransaction mt = MemoryManager.GetMemoryManager().StartTransaction();
                try
                {
                    // Reads the name of the currently selected group from _pGroupId.
                    OdDgViewGroup pView = (OdDgViewGroup)_pGroupId.safeOpenObject();
                    viewName = pView.getName();
                }
                finally
                {
                    MemoryManager.GetMemoryManager().StopTransaction(mt);
                }
            }

            return viewName;
        }


        public void SetActiveViewGroup(string viewGroupName)
        {
            if (viewGroupName == null)
                ImGearException.ThrowError(ImGearErrorCodes.IMG_ERR_BAD_VIEW_GROUP_NAME, global::A.KSD.B(34739));

            lock (global::A.CADSettings.A)
            {
                MemoryTransaction mt = MemoryManager.GetMemoryManager().StartTransaction();
                try
                {
                    // The search runs over the whole view-group table; the first exact name match
                    // is used.
                    OdDgElementIterator pIter = _pDatabase.getViewGroupTable().createIterator();
                    while (!pIter.done())
                    {
                        OdDgViewGroup pView = (OdDgViewGroup)pIter.item().safeOpenObject();
                        if (pView.getName() == viewGroupName)
                        {
                            if (_pGroupId != null)
                                _pGroupId.Dispose();
                            _pGroupId = pIter.item();
                            // The previous view ID belongs to the old group, so view index 0 of
                            // the new group is selected. The reset is left to this method's
                            // finally block, which runs once.
                            SetActiveView(0, false);
                            return;
                        }
                        pIter.step();
                    }
                    // No group matched the name; the lookup and the thrown message use the
                    // requested name.
                    string error = String.Format(global::A.KSD.B(34802), viewGroupName);
                    ImGearException.ThrowError(ImGearErrorCodes.IMG_ERR_BAD_VIEW_GROUP_NAME, error);
                }
                finally
                {
                    MemoryManager.GetMemoryManager().StopTransaction(mt);
                    ResetDevices();
                }
            }
        }


        public string[]
        GetModels()
        {
            lock (global::A.CADSettings.A)
            {
                MemoryTransaction mt = MemoryManager.GetMemoryManager().StartTransaction();
                try
                {
                    ArrayList viewGroups = new ArrayList();
                    // Returns the names of all models in the database's model table, in iterator
                    // order.
                    OdDgElementIterator pIterator = _pDatabase.getModelTable().createIterator();
                    while (!pIterator.done())
                    {
                        OdDgModel pModel = (OdDgModel)pIterator.item().safeOpenObject();
                        viewGroups.Add(pModel.getName());
                        pIterator.step();
                    }
                    return (string[])viewGroups.ToArray(typeof(string));
                }
                finally
                {
                    MemoryManager.GetMemoryManager().StopTransaction(mt);
                }
            }
        }


        public string
        GetActiveModel()
        {
            string modelName;
            lock (global::A.CADSettings.A)
            {
                MemoryTransaction mt = MemoryManager.GetMemoryManager().StartTransaction();
                try
                {
                    // Reads the name of the model last chosen by SetActiveModel or
                    // SetDefaultModelView.
                    OdDgModel pModel = (OdDgModel)_pModelId.safeOpenObject();
                    modelName = pModel.getName();
                }
                finally
                {
                    MemoryManager.GetMemoryManager().StopTransaction(mt);
                }
            }
            return modelName;
        }


        public void
        SetActiveModel(string modelName)
        {
            // The public form always resets devices after switching models.
            SetActiveModel(modelName, true);
        }


        void
        SetActiveModel(string modelName, bool reset)
        {
            if (modelName == null)
                ImGearException.ThrowError(ImGearErrorCodes.IMG_ERR_BAD_MODEL_NAME, global::A.KSD.B(34879));

            lock (global::A.CADSettings.A)
            {
                MemoryTransaction mt = MemoryManager.GetMemoryManager().StartTransaction();
                try
                {
                    OdDgElementIterator pIter = _pDatabase.getModelTable().createIterator();
                    while (!pIter.done())
                    {
                        OdDgModel pModel = (OdDgModel)pIter.item().safeOpenObject();
                        // On an exact name match, both the page's model ID and the database's
                        // active model are updated, so later rendering and setupModelView see the
                        // same model.
                        if (pModel.getName() == modelName)
                        {
                            if (_pModelId != null)
                                _pModelId.Dispose();
                            _pModelId = pIter.item();
                            _pDatabase.setActiveModelId(_pModelId);
                            return;
                        }
                        pIter.step();
                    }
                    // No model matched the name; the error message includes the requested name.
                    string error = String.Format(global::A.KSD.B(34932), modelName);
                    ImGearException.ThrowError(ImGearErrorCodes.IMG_ERR_BAD_MODEL_NAME, error);
                }
                finally
                {
                    MemoryManager.GetMemoryManager().StopTransaction(mt);
                    // The reset runs in finally, so it also runs when the name was not found and
                    // the error is thrown.
                    if (reset)
                        ResetDevices();
                }
            }
        }


        void DgSetupContext()
        {
            lock (global::A.CADSettings.A)
            {
                // The context is built from the database and the currently active view; the opened
                // view is disposed once the context has been stored.
                using (OdDgView pView = (OdDgView)_pViewId.safeOpenObject())
                {
                    OdGiContextForDgDatabase pDgModelDrawContext = OdGiContextForDgDatabase.createObject(_pDatabase, pView);
                    pDgModelDrawContext.setPlotGeneration(true);
                    pDgModelDrawContext.enableGsModel(true);
                    pDgModelDrawContext.setDatabase(_pDatabase);
                    _pDgModelDrawContext = pDgModelDrawContext;
                }
            }
        }


        protected internal override OdGsDevice SetupDevice(OdGsDevice device, bool reset, bool forSvg)
        {
            // Without a reset, the context built for an earlier view is reused.
            if (reset)
                DgSetupContext();

            lock (global::A.CADSettings.A)
            {
                using (OdDgModel model = (OdDgModel)_pModelId.safeOpenObject())
                {
                    // Entry 255 takes the active model's background before the palette is
                    // corrected for a white background and handed to the device.
                    palette[255] = model.getBackground();
                    OdDgColorTable.correctPaletteForWhiteBackground(palette);
                    _pDgModelDrawContext.setPaletteBackground(0);
                    // SVG device does not use OdGsModel.
                    bool useGsModel = _pDgModelDrawContext.useGsModel();
                    // GS model use is turned off only around the SVG setup call and is turned back
                    // on afterwards. A device set up without the SVG flag sees the flag unchanged.
                    if (forSvg && useGsModel)
                    {
                        _pDgModelDrawContext.enableGsModel(false);
                    }
                    OdGsDeviceForDgModel pDevice = OdGsDeviceForDgModel.setupModelView(_pModelId, _pViewId, device, _pDgModelDrawContext);
                    // The length passed is the palette array length, 256 for a page loaded from a
                    // stream.
                    pDevice.setLogicalPalette(palette, palette.Length);
                    pDevice.setBackgroundColor(model.getBackground());

                    // restore useGsModel flag for Display and other devices.
                    if (forSvg && useGsModel)
                    {
                        _pDgModelDrawContext.enableGsModel(true);
                    }
                    return pDevice;
                }
            }
        }


        void
        SetDefaultModelView(bool reset)
        {
            lock (global::A.CADSettings.A)
            {
                // The default model becomes active in both the page and the database, then the
                // recommended group is chosen and its view with index 0.
                _pModelId = _pDatabase.getDefaultModelId();
                _pDatabase.setActiveModelId(_pModelId);
                // The group must be set before SetActiveView, which searches the views of
                // _pGroupId.
                _pGroupId = _pDatabase.recommendActiveViewGroupId();
                SetActiveView(0, false);

                // The reset happens once, after all three IDs are in place.
                if (reset)
                    ResetDevices();
            }
        }


        string[]
        GetModelLayouts()
        {
            string[] result = null;
            lock (global::A.CADSettings.A)
            {
                MemoryTransaction mt = MemoryManager.GetMemoryManager().StartTransaction();
                try
                {
                    // A null model table raises the object-does-not-exist error.
                    OdDgModelTable layouts = _pDatabase.getModelTable();
                    if (layouts == null)
                    {
                        ImGearException.ThrowError(ImGearErrorCodes.IMG_ERR_OBJECT_DOES_NOT_EXIST, global::A.KSD.B(34999));
                        return null;
                    }
                    ArrayList _layouts = new ArrayList();

                    // Collects the names of every model, which HandlesRegion passes to SavePDF.
                    OdDgElementIterator pIter = layouts.createIterator();
                    while (!pIter.done())
                    {
                        OdDgModel pModelRec = (OdDgModel)pIter.item().safeOpenObject();
                        _layouts.Add(pModelRec.getName());
                        pIter.step();
                    }

                    result = (string[])_layouts.ToArray(typeof(string));
                }
                finally
                {
                    MemoryManager.GetMemoryManager().StopTransaction(mt);
                }
            }
            return result;
        }

        internal override bool HandlesRegion(Palettes.BinaryStream imgInfo, int x, int y, int pageInfoType)
        {
            // For pageInfoType 13 the whole database is saved through SavePDF together with all
            // model names, and true is returned. Every other type goes to the base class.
            if (pageInfoType == 13)
            {
                SavePDF(imgInfo, _pDatabase, GetModelLayouts());
                return true;
            }
            return base.HandlesRegion(imgInfo, x, y, pageInfoType);
        }

        public override ImGearPage Clone()
        {
            // The new page re-reads the same database through a temp file and starts from the
            // default model and view, so the active model and view selection of this page is not
            // carried over.
            return new ImGearDGNPage(_pDatabase, manager);
        }
    }
}
