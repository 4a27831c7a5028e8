using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.IO;

using ImageGear.Core;
using ImageGear.Formats.Common;

using Teigha.TD;
using Teigha.Core;
using ImGearPageProperties = A.CADSettings;

namespace ImageGear.Formats.CAD
{
    /// <summary>
    /// One CAD drawing page backed by an ODA database (m_pDb). Every call into the SDK runs under
    /// ImGearPageProperties.CadLock. Most calls also run inside a MemoryTransaction that is stopped
    /// in a finally block, so it is released even when the call throws.
    /// </summary>
    public class ImGearDWGPage : ImGearCADPage
    {
        private OdGsLayoutHelper m_pHelperDevice;
        private OdDbDatabase m_pDb;
        private OdGiContextForDbDatabase m_pGiContext;

        /// <summary>
        /// Creates an empty, unnamed ImGearDWGPage.
        /// </summary>
        public ImGearDWGPage() : base(((global::A.DWGFormatFilter)ImGearFileFormats.Filters.Get(ImGearFormats.DWG)).LO)
        {
            // A new page starts from a database that the host services build with their defaults,
            // so it already has model space and the standard tables.
            m_pDb = ((OdDbHostAppServices)manager.HostAppServices).createDatabase(true);
            SetRenderer(this.renderer);
            Camera.ZoomExtents(true);
        }

        /// <summary>
        /// Used internally to initialize a page with loaded data.
        /// </summary>
        /// <param name="data">The DWG data.</param>
        /// <param name="options">The page properties (from loading options).</param>
        internal ImGearDWGPage(global::A.VDB data, ImGearPageProperties options) : base(options)
        {
            // The loaded page owns the database read from the stream. The renderer and camera are
            // set up only after m_pDb exists, because both draw from it.
            m_pDb = OpenDatabase(data.FB, options.HostAppServices);
            SetRenderer(this.renderer);
            Camera.ZoomExtents(true);
        }

        internal ImGearDWGPage(OdDbDatabase pDb, ImGearPageProperties options): base(options)
        {
            // wblock produces a separate database, so edits made through the new page do not reach
            // the source page's database.
            m_pDb = pDb.wblock();
            SetRenderer(this.renderer);
            Camera.ZoomExtents(true);
        }

        /// <summary>
        /// Copies the whole .NET stream into an ODA memory stream and reads the drawing from it.
        /// The source stream is read to its end and is not rewound.
        /// </summary>
        private OdDbDatabase OpenDatabase(System.IO.Stream imgStream, ExHostAppServices abstractServices)
        {
            lock (ImGearPageProperties.CadLock)
            {
                using (OdMemoryStream iStream = OdMemoryStream.createNew())
                {
                    byte[] buffer = new byte[2048];
                    int readCount;
                    // Reading continues until Read returns 0. Only readCount bytes are copied on
                    // each pass, because a read can return fewer than 2048 bytes.
                    while ((readCount = imgStream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        for (int i = 0; i < readCount; i++)
                            iStream.putByte(buffer[i]);
                    }
                    // The filter's "Dwg version" parameter is upper-cased and passed to readFile
                    // as the last argument. A null value here would throw before the read.
                    string asName = (string)ImGearFileFormats.Filters.Get(ImGearFormats.DWG).Parameters.GetByName("Dwg version").Value;
                    asName = asName.ToUpper();
                    try
                    {
                        return abstractServices.readFile(iStream, true, false, asName);
                    }
                    catch (OdError error)
                    {
                        // The SDK error code is matched by its enum name. Only eNotEnoughMemory
                        // maps to a Memory error; every other failure becomes an Open error
                        // carrying the SDK message.
                        OdResult eCode = error.code();
                        string eCodeStr = eCode.ToString();
                        if (eCodeStr.Equals("eNotEnoughMemory"))
                            ImGearException.ThrowError(ImGearErrorCodes.Memory, "Not enough memory - DWG conversion unavailable.");
                        else
                            ImGearException.ThrowError(ImGearErrorCodes.Open, error.Message);
                    }
                    // Gives the method a return on every path, since the compiler cannot see that
                    // ThrowError does not return.
                    return null;
                }
            }
        }

        /// <summary>
        /// Builds a fresh drawing context bound to m_pDb, with plot generation and the GS model
        /// enabled. It replaces any earlier context.
        /// </summary>
        private void CreateAndSetupContextDatabase()
        {
            lock (ImGearPageProperties.CadLock)
            {
                OdGiContextForDbDatabase pGiContext = OdGiContextForDbDatabase.createObject();
                pGiContext.setPlotGeneration(true);
                pGiContext.enableGsModel(true);
                pGiContext.setDatabase(m_pDb);
                this.m_pGiContext = pGiContext;
            }
        }

        /// <summary>
        /// Prepares the active layout's views on a device. With reset, the context is rebuilt first
        /// and the resulting helper is kept as m_pHelperDevice. Without reset, the helper is
        /// returned but m_pHelperDevice is left unchanged.
        /// </summary>
        protected internal override OdGsDevice SetupDevice(OdGsDevice device, bool reset, bool forSvg)
        {
            if (reset)
            {
                CreateAndSetupContextDatabase();
            }
            lock (ImGearPageProperties.CadLock)
            {
                // The GS model state is recorded so an SVG setup can switch it off while the views
                // are built. It is turned back on afterwards only if it was on before.
                bool previous = m_pGiContext.useGsModel();
                if (forSvg)
                    m_pGiContext.enableGsModel(false);
                OdGsLayoutHelper r = TD_Db.setupActiveLayoutViews(device, m_pGiContext);
                // Palette entry 0 is the background colour, and the whole palette becomes the
                // logical palette.
                r.setBackgroundColor(palette[0]);
                r.setLogicalPalette(palette, palette.Length);
                r.setUserGiContext(m_pGiContext);

                if (forSvg && previous)
                {
                    m_pGiContext.enableGsModel(true);
                }
                if (reset)
                    m_pHelperDevice = r;
                return r;
            }
        }

        /// <summary>
        /// Sets the active layout to the specified one if it is an existing layout.
        /// </summary>
        /// <param name="layoutName">Existing layout name.</param>
        public void SetActiveLayout(string layoutName)
        {
            // A null name is rejected before the lock is taken.
            if (layoutName == null)
                ImGearException.ThrowError(ImGearErrorCodes.Argument, "The specified layout is not valid.");

            lock (ImGearPageProperties.CadLock)
            {
                MemoryTransaction mt = MemoryManager.GetMemoryManager().StartTransaction();
                try
                {
                    // The name must be one of GetLayouts(). That call takes CadLock again on the
                    // same thread, which a Monitor lock allows.
                    if (Array.IndexOf(GetLayouts(), layoutName) == -1)
                        ImGearException.ThrowError(ImGearErrorCodes.Argument, string.Format("The specified layout ({0}) does not exist in this page.", layoutName));
                    m_pDb.setCurrentLayout(layoutName);
                }
                finally
                {
                    MemoryManager.GetMemoryManager().StopTransaction(mt);
                    // Devices are reset in the finally block, so they are rebuilt even when the
                    // layout name was rejected.
                    ResetDevices();
                }
            }
        }

        /// <summary>
        /// Returns the current page's active layout.
        /// </summary>
        /// <returns>The name of the current layout.</returns>
        public string GetActiveLayout()
        {
            lock (ImGearPageProperties.CadLock)
            {
                MemoryTransaction mt = MemoryManager.GetMemoryManager().StartTransaction();
                try
                {
                    // Goes from the active layout's block table record to its layout object, then
                    // to that layout's name.
                    return ((OdDbLayout)GetWorkingSpaceRecord(CADWorkingSpace.ACTIVELAYOUT, OpenMode.kForRead).getLayoutId().safeOpenObject()).getLayoutName();
                }
                finally
                {
                    MemoryManager.GetMemoryManager().StopTransaction(mt);
                }
            }
        }

        /// <summary>
        /// Returns the number of viewports in the current layout.
        /// </summary>
        /// <returns>The number of viewports.</returns>
        public int GetNumViews()
        {
            // The count comes from the current device, so it changes when the active layout
            // changes.
            return odaDevice.numViews();
        }

        /// <summary>
        /// Shows or hides a viewport in the current page.
        /// </summary>
        /// <param name="index">The zero-based index of the viewport.</param>
        /// <param name="show">Whether to show (true) or to hide (false) the viewport.</param>
        /// <param name="zoomExtents">Whether to zoom a shown viewport to its extents.</param>
        public void ToggleView(int index, bool show, bool zoomExtents)
        {
            // The index must be in 0 to numViews()-1. For example, with 3 viewports the valid
            // indices are 0, 1 and 2.
            if (index < 0 || index >= odaDevice.numViews())
                ImGearException.ThrowError(ImGearErrorCodes.BadArgument, string.Format("Invalid viewport index {0} (here {1} viewports can be accessed).", index, odaDevice.numViews()));
            lock (ImGearPageProperties.CadLock)
            {
                MemoryTransaction mt = MemoryManager.GetMemoryManager().StartTransaction();
                try
                {
                    OdGsView view = odaDevice.viewAt(index);
                    if (show)
                    {
                        if (zoomExtents)
                            OdAbstractViewPE.cast(view).zoomExtents(view);

                        view.show();
                        // Shown Viewports are not updated in the ODA redraw method
                        // so we need to invalidate the viewport so that it is updated
                        // when we apply the redraw method
                        if (m_pHelperDevice.gsModel() != null && gsModelState.IsValid())
                        {
                            m_pHelperDevice.gsModel().invalidate(view);
                        }
                    }
                    else
                        view.hide();
                }
                finally
                {
                    MemoryManager.GetMemoryManager().StopTransaction(mt);
                }
            }
        }

        /// <summary>
        /// Shows or hides a viewport without zooming it.
        /// </summary>
        public void ToggleView(int index, bool show)
        {
            ToggleView(index, show, false);
        }

        /// <summary>
        /// Gets a list of available layouts in the current page, with a guarantee that the current layout
        /// is returned at index 0, if present.
        /// </summary>
        /// <returns>An array containing the names of the layouts in the file, if any are present.</returns>
        public string[] GetLayouts()
        {
            lock (ImGearPageProperties.CadLock)
            {
                MemoryTransaction mt = MemoryManager.GetMemoryManager().StartTransaction();
                try
                {
                    ArrayList layoutNames = new ArrayList();
                    OdDbDictionaryIterator it = ((OdDbDictionary)m_pDb.getLayoutDictionaryId().safeOpenObject()).newIterator();
                    while (!it.done())
                    {
                        OdDbLayout layout = (OdDbLayout)it.objectId().safeOpenObject();
                        string layoutName = it.name();
                        // Model space is inserted at index 0, matched either by its block table
                        // record or by the name "Model". All other layouts keep dictionary order.
                        if (layout.getBlockTableRecordId() == m_pDb.getModelSpaceId() || layoutName == "Model")
                            layoutNames.Insert(0, layoutName);
                        else
                            layoutNames.Add(layoutName);
                        it.next();
                    }
                    return (string[])layoutNames.ToArray(typeof(string));
                }
                finally
                {
                    MemoryManager.GetMemoryManager().StopTransaction(mt);
                }
            }
        }

        /// <summary>
        /// Returns a list of all the layers present in the current document. Layers are toggled hidden/shown by
        /// modifying the IsOff property of the DWGLayer objects, but this change is not applied until the ToggleLayers
        /// function is called on the list of layers.
        /// </summary>
        /// <returns>A list of DWGLayer objects from the document.</returns>
        public List<DWGLayer> GetLayers()
        {
            lock (ImGearPageProperties.CadLock)
            {
                MemoryTransaction mt = MemoryManager.GetMemoryManager().StartTransaction();
                try
                {
                    List<DWGLayer> retVal = new List<DWGLayer>();
                    OdDbSymbolTableIterator pLIt = ((OdDbSymbolTable)(OdDbLayerTable)m_pDb.getLayerTableId().safeOpenObject()).newIterator();
                    pLIt.start();
                    while (!pLIt.done())
                    {
                        // Each layer table record is wrapped as a DWGLayer. Changing the wrapper
                        // alone does not change the drawing.
                        DWGLayer layer = new DWGLayer((OdDbLayerTableRecord)pLIt.getRecordId().safeOpenObject());
                        retVal.Add(layer);
                        pLIt.step();
                    }
                    return retVal;
                }
                finally
                {
                    MemoryManager.GetMemoryManager().StopTransaction(mt);
                }
            }
        }

        /// <summary>
        /// Toggles the visibility of the specified layer (by modifying the DWGLayer.IsOff property).
        /// </summary>
        /// <param name="layer">The DWGLayer object with updated layer visibility.</param>
        public void ToggleLayer(DWGLayer layer)
        {
            if (layer == null)
                ImGearException.ThrowError(ImGearErrorCodes.InvalidParam, "An empty DWGLayer object cannot be processed.");
            // IsOff is inverted here because the overload takes an "enable" flag.
            ToggleLayer(layer.Name, !layer.IsOff);
        }

        public void ToggleLayer(string layerName, bool enable)
        {
            if (layerName == null)
                ImGearException.ThrowError(ImGearErrorCodes.InvalidParam, "Can't toggle the layer of a null name.");
            lock (ImGearPageProperties.CadLock)
            {
                MemoryTransaction mt = MemoryManager.GetMemoryManager().StartTransaction();
                try
                {
                    OdDbLayerTable layers = (OdDbLayerTable)m_pDb.getLayerTableId().safeOpenObject(OpenMode.kForWrite);
                    if (!layers.has(layerName))
                        ImGearException.ThrowError(ImGearErrorCodes.InvalidParam, string.Format("Could not toggle layer '{0}': no such layer exists.", layerName));
                    OdDbLayerTableRecord layerDesc = (OdDbLayerTableRecord)layers.getAt(layerName).safeOpenObject(OpenMode.kForWrite);
                    // The record is written only when its state differs from the request. isOff()
                    // equal to enable means the layer is in the opposite state.
                    if (layerDesc.isOff() == enable)
                        layerDesc.setIsOff(!enable);
                }
                finally
                {
                    MemoryManager.GetMemoryManager().StopTransaction(mt);
                    // The whole GS model is invalidated so the next redraw shows the change. This
                    // is skipped when the GS model state is not valid.
                    if (gsModelState.IsValid())
                    {
                        m_pHelperDevice.gsModel().invalidate(OdGsModel.InvalidationHint.kInvalidateAll);
                    }
                }
            }
        }

        /// <summary>
        /// Toggles the visibility of the specified layers (by modifying their DWGLayer.IsOff property).
        /// </summary>
        /// <param name="layers">The list of DWGLayer objects with updated layer visibilities.</param>
        public void ToggleLayers(List<DWGLayer> layers)
        {
            if (layers == null)
                ImGearException.ThrowError(ImGearErrorCodes.InvalidParam, "Can't toggle a list of layers: null object.");
            lock (ImGearPageProperties.CadLock)
            {
                MemoryTransaction mt = MemoryManager.GetMemoryManager().StartTransaction();
                try
                {
                    // The layer table is opened once for the whole list. A null or unknown entry
                    // stops processing, and layers earlier in the list stay changed.
                    OdDbLayerTable layers2 = (OdDbLayerTable)m_pDb.getLayerTableId().safeOpenObject(OpenMode.kForWrite);
                    foreach (DWGLayer layer in layers)
                    {
                        if (layer == null)
                            ImGearException.ThrowError(ImGearErrorCodes.InvalidParam, "An empty DWGLayer object cannot be processed.");
                        if (!layers2.has(layer.Name))
                            ImGearException.ThrowError(ImGearErrorCodes.InvalidParam, string.Format("Could not toggle layer '{0}': no such layer exists.", layer.Name));
                        OdDbLayerTableRecord layerDesc = (OdDbLayerTableRecord)layers2.getAt(layer.Name).safeOpenObject(OpenMode.kForWrite);
                        // Unlike ToggleLayer, IsOff is written for every listed layer whether or
                        // not it differs.
                        layerDesc.setIsOff(layer.IsOff);
                    }
                }
                finally
                {
                    MemoryManager.GetMemoryManager().StopTransaction(mt);
                    if (gsModelState.IsValid())
                    {
                        m_pHelperDevice.gsModel().invalidate(OdGsModel.InvalidationHint.kInvalidateAll);
                    }
                }
            }
        }

        /// <summary>
        /// Creates a copy of this page.
        /// </summary>
        /// <returns>A new ImGearDWGPage holding a copy of this page's drawing.</returns>
        public override ImGearPage Clone()
        {
            // The copy shares this page's properties object but gets its own database.
            return new ImGearDWGPage(this.m_pDb, this.manager);
        }

        internal override bool HandlesRegion(Palettes.BinaryStream stream, int index, int flags, int format)
        {
            // EMF exports every layout, and DWG and DXF are written as vAC32. SVG is handled here
            // only in vector mode. Raster SVG and all other formats fall through to the base
            // class.
            if (format == (int)ImGearFormats.EMF)
            {
                SavePDF(stream, m_pDb, GetLayouts());
                return true;
            }
            else if (format == (int)ImGearFormats.SVG)
            {
                if (GetSaveAsVectorSvg())
                {
                    ExportLayeredSVG(stream.BaseStream());
                    return true;
                }
            }
            else if (format == (int)ImGearFormats.DWG)
            {
                WriteDatabase(stream.BaseStream(), SaveType.kDwg, DwgVersion.vAC32);
                return true;
            }
            else if (format == (int)ImGearFormats.DXF)
            {
                WriteDatabase(stream.BaseStream(), SaveType.kDxf, DwgVersion.vAC32);
                return true;
            }
            return base.HandlesRegion(stream, index, flags, format);
        }

        /// <summary>
        /// Whether to save an SVG as a vectored SVG.
        /// </summary>
        /// <returns>True for vectored SVG, false for raster image (only the default layout).</returns>
        private bool GetSaveAsVectorSvg()
        {
            // A per-save "Vector" option takes precedence over the DWG filter's default parameter.
            if (SaveOptions.ContainsKey("Vector"))
                return (bool)SaveOptions["Vector"];
            else
                return (bool)ImGearFileFormats.Filters.Get(ImGearFormats.DWG).Parameters.GetByName("Vector").Value;
        }

        /// <summary>
        /// Writes the internal DWG database to a stream with a given version.
        /// </summary>
        /// <param name="outStream">The output stream.</param>
        /// <param name="saveType">The file type to write.</param>
        /// <param name="version">The DWG version to write.</param>
        protected internal void WriteDatabase(System.IO.Stream outStream, SaveType saveType, DwgVersion version)
        {
            lock (ImGearPageProperties.CadLock)
            {
                // The database is written to an ODA memory stream first and then copied to the
                // output. The memory stream is disposed even if writing fails.
                OdMemoryStream stream = OdMemoryStream.createNew();
                try
                {
                    m_pDb.writeFile(stream, saveType, version);
                    CopyStream(stream, outStream);
                }
                finally
                {
                    if (stream != null)
                        stream.Dispose();
                }
            }
        }

        /// <summary>
        /// Export DWG to an SVG with one group per layer.
        /// </summary>
        /// <param name="outStream">The output stream.</param>
        private void ExportLayeredSVG(System.IO.Stream outStream)
        {
            // Two separate reads: oldLayers keeps the original visibility for restoring at the
            // end, and l is modified during the export.
            List<DWGLayer> oldLayers = GetLayers();
            List<DWGLayer> l = GetLayers();
            for (int i = 0; i < l.Count; i++)
            {
                l[i].IsOff = true;
            }
            // All layers are turned off first. Each layer is then turned on alone, exported and
            // turned off again. With 3 layers this gives 3 full SVG exports, one group per layer.
            ToggleLayers(l);
            XmlDocument svgFile = null;
            XmlElement svgElement = null;
            for (int i = 0; i < l.Count; i++)
            {
                DWGLayer layer = l[i];
                layer.IsOff = false;
                ToggleLayer(layer);
                XmlDocument tmpFile = new XmlDocument();
                using (System.IO.Stream tmpStream = new System.IO.MemoryStream())
                {
                    ExportSVG(tmpStream);
                    tmpStream.Seek(0, System.IO.SeekOrigin.Begin);
                    tmpFile.Load(tmpStream);

                    // The first export becomes the output document. Its root children are moved
                    // into that layer's group, which goes inside a "Layers" group appended to the
                    // same root.
                    if (svgFile == null)
                    {
                        svgFile = tmpFile;

                        XmlElement svg = svgFile.DocumentElement;
                        XmlNodeList children = svg.ChildNodes;

                        svgElement = svgFile.CreateElement("g", svgFile.DocumentElement.NamespaceURI);
                        svgElement.SetAttribute("id", "Layers");
                        XmlElement layerGroup = svgFile.CreateElement("g", svgFile.DocumentElement.NamespaceURI);
                        layerGroup.SetAttribute("id", layer.Name);
                        // AppendChild moves the node out of the root, so the live child list
                        // shrinks. The loop takes item 0 until the list is empty.
                        while (children.Count > 0)
                        {
                            layerGroup.AppendChild(children[0]);
                        }
                        svgElement.AppendChild(layerGroup);

                        svg.AppendChild(svgElement);
                    }
                    else
                    {
                        XmlNodeList children = tmpFile.DocumentElement.ChildNodes;

                        XmlElement layerElement = svgFile.CreateElement("g", svgFile.DocumentElement.NamespaceURI);
                        layerElement.SetAttribute("id", layer.Name);

                        for (int pos = 0; pos < children.Count; pos++)
                        {
                            // Nodes from later exports belong to another XmlDocument and must be
                            // imported before they can be appended.
                            XmlNode n = svgElement.OwnerDocument.ImportNode(children[pos], true);
                            layerElement.AppendChild(n);
                        }

                        svgElement.AppendChild(layerElement);
                    }
                }
                layer.IsOff = true;
                ToggleLayer(layer);
            }
            svgFile.Save(outStream);

            // Restores the visibility each layer had before the export.
            ToggleLayers(oldLayers);
        }

        /// <summary>
        /// Updates a CAD entity in the current database. 
        /// Must be used on all entities that need updating.
        /// </summary>
        /// <param name="entity">The object to update to the current database.</param>
        public void UpdateEntity(CADEntity entity)
        {
            entity.Save(m_pDb);
        }

        /// <summary>
        /// Erases a CAD entity in the current database.
        /// </summary>
        /// <param name="entity">The object to remove from the current database.</param>
        public void EraseEntity(CADEntity entity)
        {
            entity.Erase(m_pDb);
        }

        /// <summary>
        /// Updates a list of CAD lights in the current database.
        /// </summary>
        /// <param name="lights">The lights to update for this page.</param>
        public void UpdateLights(List<CADLight> lights)
        {
            foreach (CADLight light in lights)
                light.Save(m_pDb);
        }

        /// <summary>
        /// Sets updated properties for a light in the current database.
        /// </summary>
        /// <param name="light">The light to update.</param>
        public void UpdateLight(CADLight light)
        {
            light.Save(m_pDb);
        }

        /// <summary>
        /// Retrieves a workspace record depending on the type provided by the caller.
        /// </summary>
        /// <param name="space">The workspace for which to retrieve the record.</param>
        /// <param name="mode">The new mode for opening the record.</param>
        /// <returns>The record of type OdDbBlockTableRecord that represents the provided type (space).</returns>
        private OdDbBlockTableRecord GetWorkingSpaceRecord(CADWorkingSpace space, OpenMode mode)
        {
            // An unrecognised space returns null, and callers that iterate the result would then
            // fail.
            switch (space)
            {
                case CADWorkingSpace.MODELSPACE:
                    return (OdDbBlockTableRecord)m_pDb.getModelSpaceId().safeOpenObject(mode);

                case CADWorkingSpace.PAPERSPACE:
                    return (OdDbBlockTableRecord)m_pDb.getPaperSpaceId().safeOpenObject(mode);

                case CADWorkingSpace.ACTIVELAYOUT:
                    return (OdDbBlockTableRecord)m_pDb.getActiveLayoutBTRId().safeOpenObject(mode);

                default:
                    return null;
            }
        }

        /// <summary>
        /// Extracts all lights that are visible in the current database.
        /// </summary>
        /// <returns>A list of CAD lights.</returns>
        public List<CADLight> GetLights()
        {
            List<CADLight> retVal = new List<CADLight>();
            lock (ImGearPageProperties.CadLock)
            {
                MemoryTransaction mt = MemoryManager.GetMemoryManager().StartTransaction();
                try
                {
                    OdDbObjectIterator it = GetWorkingSpaceRecord(CADWorkingSpace.MODELSPACE, OpenMode.kForRead).newIterator();
                    while (!it.done())
                    {
                        // Entities are opened for read here; a light is opened for write, since
                        // its wrapper writes edits back to it (UpdateLights).
                        OdDbObject entity = it.objectId().safeOpenObject(OpenMode.kForRead);
                        if (entity is OdDbLight)
                        {
                            CADLight light = new CADLight((OdDbLight)it.objectId().safeOpenObject(OpenMode.kForWrite));
                            retVal.Add(light);
                        }
                        it.step();
                    }
                }
                finally
                {
                    MemoryManager.GetMemoryManager().StopTransaction(mt);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Creates a new CAD light in the current database for manipulation.
        /// </summary>
        /// <returns>A newly added CAD light.</returns>
        public CADLight CreateLight()
        {
            lock (ImGearPageProperties.CadLock)
            {
                MemoryTransaction mt = MemoryManager.GetMemoryManager().StartTransaction();
                try
                {
                    OdDbLight entity = OdDbLight.createObject();
                    entity.setDatabaseDefaults(m_pDb);
                    // Lights are always added to model space, not to the active layout.
                    GetWorkingSpaceRecord(CADWorkingSpace.MODELSPACE, OpenMode.kForWrite).appendOdDbEntity(entity);
                    return new CADLight(entity);
                }
                finally
                {
                    MemoryManager.GetMemoryManager().StopTransaction(mt);
                }
            }
        }

        /// <summary>
        /// Extracts all the text from the current layout of the current database.
        /// </summary>
        /// <returns>A list of all the strings from the current layout.</returns>
        public List<CADText> ExtractText()
        {
            return ExtractText(CADWorkingSpace.ACTIVELAYOUT);
        }

        /// <summary>
        /// Extracts all the text from the given layout of the current database.
        /// </summary>
        /// <param name="space">The workspace from which to extract the text.</param>
        /// <returns>A list of all the strings from the provided layout.</returns>
        public List<CADText> ExtractText(CADWorkingSpace space)
        {
            List<CADText> retVal = new List<CADText>();
            lock (ImGearPageProperties.CadLock)
            {
                MemoryTransaction mt = MemoryManager.GetMemoryManager().StartTransaction();
                try
                {
                    // Collects single-line text, multi-line text and the attributes of block
                    // references.
                    OdDbObjectIterator it = GetWorkingSpaceRecord(space, OpenMode.kForRead).newIterator();
                    while (!it.done())
                    {
                        OdDbEntity entity = it.objectId().safeOpenObject(OpenMode.kForRead) as OdDbEntity;
                        if (entity != null)
                        {
                            if (entity is OdDbText)
                                retVal.Add(new CADSingleLineText((OdDbText)entity));
                            else if (entity is OdDbMText)
                                retVal.Add(new CADMultiLineText((OdDbMText)entity));
                            else if (entity is OdDbBlockReference)
                            {
                                OdDbObjectIterator it2 = ((OdDbBlockReference)entity).attributeIterator();
                                while (!it2.done())
                                {
                                    using (OdDbAttribute attr = (OdDbAttribute)it2.objectId().safeOpenObject(OpenMode.kForRead))
                                    {
                                        // Invisible attributes are skipped. Attributes that are
                                        // MText attributes are returned as multi-line text.
                                        if (!attr.isInvisible())
                                        {
                                            if (attr.isMTextAttribute())
                                                retVal.Add(new CADMultiLineText(attr.getMTextAttribute()));
                                            else
                                                retVal.Add(new CADSingleLineText(attr));
                                        }
                                    }
                                    it2.step();
                                }
                            }
                        }
                        it.step();
                    }
                }
                finally
                {
                    MemoryManager.GetMemoryManager().StopTransaction(mt);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Creates a new aligned linear dimension.
        /// </summary>
        /// <returns>The linear dimension to be modified by the caller.</returns>
        public CADLinearRuler CreateLinearRuler()
        {
            return CreateLinearRuler(CADWorkingSpace.ACTIVELAYOUT);
        }

        /// <summary>
        /// Creates a new aligned linear dimension.
        /// </summary>
        /// <param name="space">The workspace where the linear ruler is added.</param>
        /// <returns>The linear dimension to be modified by the caller.</returns>
        public CADLinearRuler CreateLinearRuler(CADWorkingSpace space)
        {
            lock (ImGearPageProperties.CadLock)
            {
                MemoryTransaction mt = MemoryManager.GetMemoryManager().StartTransaction();
                try
                {
                    // Database defaults are applied before the entity is appended, so it takes the
                    // drawing's current settings.
                    OdDbAlignedDimension entity = OdDbAlignedDimension.createObject();
                    entity.setDatabaseDefaults(m_pDb);
                    OdDbObjectId newDimensionId = GetWorkingSpaceRecord(space, OpenMode.kForWrite).appendOdDbEntity(entity);
                    return new CADLinearRuler(entity);
                }
                finally
                {
                    MemoryManager.GetMemoryManager().StopTransaction(mt);
                }
            }
        }

        /// <summary>
        /// Creates a new line.
        /// </summary>
        /// <returns>The line to be modified by the caller.</returns>
        public CADLine CreateLine()
        {
            return CreateLine(CADWorkingSpace.ACTIVELAYOUT);
        }

        /// <summary>
        /// Creates a new line.
        /// </summary>
        /// <param name="space">The workspace where the line is added.</param>
        /// <returns>The line to be modified by the caller.</returns>
        public CADLine CreateLine(CADWorkingSpace space)
        {
            lock (ImGearPageProperties.CadLock)
            {
                MemoryTransaction mt = MemoryManager.GetMemoryManager().StartTransaction();
                try
                {
                    OdDbLine entity = OdDbLine.createObject();
                    entity.setDatabaseDefaults(m_pDb);
                    GetWorkingSpaceRecord(space, OpenMode.kForWrite).appendOdDbEntity(entity);
                    return new CADLine(entity);
                }
                finally
                {
                    MemoryManager.GetMemoryManager().StopTransaction(mt);
                }
            }
        }

        /// <summary>
        /// Creates a new single-line text.
        /// </summary>
        /// <returns>The text to be modified by the caller.</returns>
        public CADSingleLineText CreateSingleLineText()
        {
            return CreateSingleLineText(CADWorkingSpace.ACTIVELAYOUT);
        }

        /// <summary>
        /// Creates a new single-line text.
        /// </summary>
        /// <param name="space">The workspace where the text is added.</param>
        /// <returns>The text to be modified by the caller.</returns>
        public CADSingleLineText CreateSingleLineText(CADWorkingSpace space)
        {
            lock (ImGearPageProperties.CadLock)
            {
                MemoryTransaction mt = MemoryManager.GetMemoryManager().StartTransaction();
                try
                {
                    OdDbText entity = OdDbText.createObject();
                    entity.setDatabaseDefaults(m_pDb);
                    GetWorkingSpaceRecord(space, OpenMode.kForWrite).appendOdDbEntity(entity);
                    return new CADSingleLineText(entity);
                }
                finally
                {
                    MemoryManager.GetMemoryManager().StopTransaction(mt);
                }
            }
        }

        /// <summary>
        /// Creates a new circle.
        /// </summary>
        /// <returns>The circle to be modified by the caller.</returns>
        public CADCircle CreateCircle()
        {
            return CreateCircle(CADWorkingSpace.ACTIVELAYOUT);
        }

        /// <summary>
        /// Creates a new circle.
        /// </summary>
        /// <param name="space">The workspace where the circle is added.</param>
        /// <returns>The circle to be modified by the caller.</returns>
        public CADCircle CreateCircle(CADWorkingSpace space)
        {
            lock (ImGearPageProperties.CadLock)
            {
                MemoryTransaction mt = MemoryManager.GetMemoryManager().StartTransaction();
                try
                {
                    OdDbCircle entity = OdDbCircle.createObject();
                    entity.setDatabaseDefaults(m_pDb);
                    GetWorkingSpaceRecord(space, OpenMode.kForWrite).appendOdDbEntity(entity);
                    return new CADCircle(entity);
                }
                finally
                {
                    MemoryManager.GetMemoryManager().StopTransaction(mt);
                }
            }
        }

        /// <summary>
        /// Creates a new face.
        /// </summary>
        /// <returns>The face to be modified by the caller.</returns>
        public CADFace CreateFace()
        {
            return CreateFace(CADWorkingSpace.ACTIVELAYOUT);
        }

        /// <summary>
        /// Creates a new face.
        /// </summary>
        /// <param name="space">The workspace where the face is added.</param>
        /// <returns>The face to be modified by the caller.</returns>
        public CADFace CreateFace(CADWorkingSpace space)
        {
            lock (ImGearPageProperties.CadLock)
            {
                MemoryTransaction mt = MemoryManager.GetMemoryManager().StartTransaction();
                try
                {
                    OdDbFace entity = OdDbFace.createObject();
                    entity.setDatabaseDefaults(m_pDb);
                    OdDbObjectId v = GetWorkingSpaceRecord(space, OpenMode.kForWrite).appendOdDbEntity(entity);
                    return new CADFace(entity);
                }
                finally
                {
                    MemoryManager.GetMemoryManager().StopTransaction(mt);
                }
            }
        }

        /// <summary>
        /// Creates a new rectangle.
        /// </summary>
        /// <returns>The rectangle to be modified by the caller.</returns>
        public CADRectangle CreateRectangle()
        {
            return CreateRectangle(CADWorkingSpace.ACTIVELAYOUT);
        }

        /// <summary>
        /// Creates a new rectangle.
        /// </summary>
        /// <param name="space">The workspace where the rectangle is added.</param>
        /// <returns>The rectangle to be modified by the caller.</returns>
        public CADRectangle CreateRectangle(CADWorkingSpace space)
        {
            lock (ImGearPageProperties.CadLock)
            {
                MemoryTransaction mt = MemoryManager.GetMemoryManager().StartTransaction();
                try
                {
                    // A rectangle is stored as an OdDbFace entity, the same type CreateFace uses.
                    OdDbFace entity = OdDbFace.createObject();
                    entity.setDatabaseDefaults(m_pDb);
                    GetWorkingSpaceRecord(space, OpenMode.kForWrite).appendOdDbEntity(entity);
                    return new CADRectangle(entity);
                }
                finally
                {
                    MemoryManager.GetMemoryManager().StopTransaction(mt);
                }
            }
        }
    }
}
