using ImageGear.Core;
using System;
using Teigha.Core;

namespace ImageGear.Formats.CAD
{
    /// <summary>
    /// The instance of this class manages the rendering camera state for the <see cref="ImGearCADPage"/>.
    /// </summary>
    public class CADCamera
    {
        ImGearCADPage _page;
        /// <summary>
        /// This is only the starting size. The device and the page image are not resized to it
        /// until ViewRect is assigned.
        /// </summary>
        ImGearRectangle _viewRect = new ImGearRectangle(512, 512);

        /// <summary>
        /// The camera keeps this page for its lifetime, and every member acts on view 0 of the
        /// page's odaDevice.
        /// </summary>
        internal CADCamera(ImGearCADPage page)
        {
            _page = page;
        }

        /// <summary>
        /// Every locked member below locks on this value. C# locks are re-entrant, so Roll, Zoom
        /// and ZoomExtents can call Pan or another ZoomExtents while already holding it.
        /// </summary>
        private static object SynchronizationObject
        {
            get { return global::A.CADSettings.A; }
        }

        /// <summary>
        /// Obtains/specifies the minimum rectangle in which vector document is drawn.
        /// </summary>
        public ImGearRectangle ViewRect
        {
            get { return _viewRect; }
            set
            {
                _viewRect = new ImGearRectangle(value);

                // A zero or negative width or height throws IG_ERROR_OUT_OF_RANGE before any image
                // is created or the device is resized.
                if (_viewRect.Width <= 0 || _viewRect.Height <= 0)
                    ImGearException.ThrowError(ImGearErrorCodes.IG_ERROR_OUT_OF_RANGE, "_viewRect.Width || _viewRect.Height");

                // The new background is RGB with three 8-bit channels at the new size. When the
                // page already has a DIB, it is passed to ImGearDIB.Copy with the new image before
                // the new one replaces VC.
                ImGearDIB dibBackground = ImGearDIB.Create(_viewRect.Width, _viewRect.Height, new ImGearColorSpace(ImGearColorSpaceIDs.IG_COLORSPACE_ID_RGB),
                    new int[] { 8, 8, 8 }, false);

                if (_page.DIB != null)
                    ImGearDIB.Copy(dibBackground, _page.DIB);

                // After VC is swapped, the device is resized. The rectangle goes in as xmin, xmax,
                // ymin, ymax, with Bottom + 1 as ymin and Top as ymax, so the device's vertical
                // axis runs opposite to the page's.
                _page.VC = dibBackground;

                //update the rendering window size
                _page.odaDevice.onSize(new OdGsDCRect(ViewRect.Left, ViewRect.Right + 1, ViewRect.Bottom + 1, ViewRect.Top));

                //redraw
                Invalidate();
            }
        }

        /// <summary>
        /// Moves the camera to a specified world position. The camera continues to look in the same direction, but a different point.
        /// </summary>
        /// <param name="x">Targeted x world coordinate.</param>
        /// <param name="y">Targeted y world coordinate.</param>
        /// <param name="z">Targeted z world coordinate.</param>
        public void SetPosition(double x, double y, double z)
        {
            lock (SynchronizationObject)
            {
                //start memory transaction
                MemoryTransaction mt = MemoryManager.GetMemoryManager().StartTransaction();

                // Stopping the transaction in finally releases the Teigha wrapper objects made
                // during the call, even when a Teigha call throws. The same pattern repeats in
                // every member below.
                try
                {
                    //update the camera view
                    OdGsView view = _page.odaDevice.viewAt(0);
                    // Only the eye point changes. Target, up vector, field width and height, and
                    // projection type are read from the view and passed back unchanged, so the
                    // view keeps aiming at the current target.
                    view.setView(new OdGePoint3d(x, y, z), view.target(), view.upVector(), view.fieldWidth(), view.fieldHeight(),
                        view.isPerspective() ? OdGsView.Projection.kPerspective : OdGsView.Projection.kParallel);

                    //redraw
                    Invalidate();
                }
                finally
                {
                    //end memory transaction
                    MemoryManager.GetMemoryManager().StopTransaction(mt);
                }
            }
        }

        /// <summary>
        /// Moves the camera to a new world position. The camera continues to look at the same target, but from the new position.
        /// </summary>
        /// <param name="x">Targeted x world position.</param>
        /// <param name="y">Targeted y world position.</param>
        /// <param name="z">Targeted z world position.</param>
        public void LookAt(double x, double y, double z)
        {
            //lock to synchronize access to the page
            lock (SynchronizationObject)
            {
                //start memory transaction
                MemoryTransaction mt = MemoryManager.GetMemoryManager().StartTransaction();

                try
                {
                    //update the camera view
                    OdGsView view = _page.odaDevice.viewAt(0);
                    // Only the target changes. The eye point and the other view settings are
                    // passed back as read.
                    view.setView(view.position(), new OdGePoint3d(x, y, z), view.upVector(), view.fieldWidth(), view.fieldHeight(),
                        view.isPerspective() ? OdGsView.Projection.kPerspective : OdGsView.Projection.kParallel);

                    //redraw
                    Invalidate();
                }
                finally
                {
                    //end memory transaction
                    MemoryManager.GetMemoryManager().StopTransaction(mt);
                }
            }
        }

        /// <summary>
        /// Rolls the camera about its viewing direction around its target point.
        /// </summary>
        /// <param name="angle">The roll angle measured in radians.</param>
        public void Roll(double angle)
        {
            //lock to synchronize access to the page
            lock (SynchronizationObject)
            {
                //start memory transaction
                MemoryTransaction mt = MemoryManager.GetMemoryManager().StartTransaction();

                try
                {
                    //execute
                    _page.odaDevice.viewAt(0).roll(angle);

                    //redraw
                    Invalidate();
                }
                finally
                {
                    //end memory transaction
                    MemoryManager.GetMemoryManager().StopTransaction(mt);
                }
            }
        }

        /// <summary>
        /// Rolls the camera about its viewing direction around a specified point.
        /// </summary>
        /// <param name="angle">The roll angle measured in radians.</param>
        /// <param name="x">The screen x-coordinate of the point about which the camera is to be rolled.</param>
        /// <param name="y">The screen y-coordinate of the point about which the camera is to be rolled.</param>        
        public void Roll(double angle, double x, double y)
        {
            //lock to synchronize access to the page
            lock (SynchronizationObject)
            {
                //start memory transaction
                MemoryTransaction mt = MemoryManager.GetMemoryManager().StartTransaction();

                try
                {
                    OdGsView view = _page.odaDevice.viewAt(0);
                    // Projecting the eye point through the world-to-device matrix gives the screen
                    // point the view is centered on, in the same units as x and y.
                    OdGePoint3d point = new OdGePoint3d(view.position());
                    var pnt = point.transformBy(view.worldToDeviceMatrix());

                    // For a perspective view in 2D optimized mode, the centre is instead taken as
                    // normalized (0.5, 0.5, 0) mapped through the screen matrix.
                    if (view.isPerspective())
                    {
                        if (view.mode() == OdGsView.RenderMode.k2DOptimized)
                            point.set(0.5, 0.5, 0.0).transformBy(view.screenMatrix());
                    }

                    //find dx and dy
                    double dx = x - point.x;
                    // This is the offset from the centre to the pivot, in screen units. Example:
                    // centre (256, 256) and pivot (300, 200) give dx = 44 and dy = -56.
                    double dy = y - point.y;

                    //execute command
                    Pan(-dx, -dy);
                    // The two pans are exact opposites, so the net effect is a roll about the
                    // given screen point. Moving the roll outside them would roll about the view
                    // centre instead.
                    view.roll(angle);
                    Pan(dx, dy);

                    //redraw
                    Invalidate();
                }
                finally
                {
                    //end memory transaction
                    MemoryManager.GetMemoryManager().StopTransaction(mt);
                }
            }
        }

        /// <summary>
        /// Orbits the camera about its target point.
        /// </summary>
        /// <param name="x">Specifies the sensitivity in the horizontal direction.</param>
        /// <param name="y">Specifies the sensitivity in the vertical direction.</param>      
        public void Orbit(double x, double y)
        {
            //lock to synchronize access to the page
            lock (SynchronizationObject)
            {
                //start memory transaction
                MemoryTransaction mt = MemoryManager.GetMemoryManager().StartTransaction();

                try
                {
                    //orbit the camera
                    _page.odaDevice.viewAt(0).orbit(x, y);

                    //redraw
                    Invalidate();
                }
                finally
                {
                    //end memory transaction
                    MemoryManager.GetMemoryManager().StopTransaction(mt);
                }
            }
        }

        /// <summary>
        /// Zooms the camera so that the entire drawing fits into the current viewing area.
        /// </summary>
        public void ZoomExtents()
        {
            // With no argument, the fit uses the current ViewRect size unchanged.
            ZoomExtents(false);
        }

        /// <summary>
        /// Zooms the camera so that the entire drawing fits into the current viewing area.
        /// </summary>
        /// <param name="adjust">Specifies whether the image should be copied without adjusting its contents.</param>      
        public void ZoomExtents(bool adjust)
        {
            //lock to synchronize access to the page
            lock (SynchronizationObject)
            {
                //start memory transaction
                MemoryTransaction mt = MemoryManager.GetMemoryManager().StartTransaction();

                try
                {
                    //check
                    if (!adjust)
                        ZoomExtents(ViewRect.Width, ViewRect.Height);
                    else
                    {
                        //execute
                        OdGsView view = _page.odaDevice.viewAt(0);
                        // Only x and y of the extents are used, so the z spread does not affect
                        // the computed size.
                        var viewPe = OdAbstractViewPE.cast(view);
                        OdGeBoundBlock3d extents = new OdGeBoundBlock3d();
                        viewPe.viewExtents(view, extents);
                        double cadImgWidth = Math.Abs(extents.maxPoint().x - extents.minPoint().x);
                        double cadImgHeight = Math.Abs(extents.maxPoint().y - extents.minPoint().y);

                        double viewRectAspect = ViewRect.Width / (double)ViewRect.Height;
                        double pageSizeAspect = cadImgWidth / cadImgHeight;
                        // The ratio comes from the limiting side, so the result keeps the
                        // drawing's aspect and fits inside ViewRect. Example: ViewRect 800 by 600
                        // and extents 200 by 50 give aspects 1.33 and 4, a ratio of 800 / 200 = 4,
                        // and a size of 800 by 200.
                        double imgRatio = viewRectAspect > pageSizeAspect ? ViewRect.Height / cadImgHeight : ViewRect.Width / cadImgWidth;
                        // Sizes are rounded half away from zero. Extents with zero height and
                        // nonzero width give a height of 0, which the ViewRect setter rejects.
                        ZoomExtents((int)Math.Round(cadImgWidth * imgRatio, MidpointRounding.AwayFromZero), (int)Math.Round(cadImgHeight * imgRatio, MidpointRounding.AwayFromZero));
                    }
                }
                finally
                {
                    //end memory transaction
                    MemoryManager.GetMemoryManager().StopTransaction(mt);
                }
            }
        }

        /// <summary>
        /// Zooms the camera so that the entire drawing fits into a rectangle with the specified width and height.
        /// </summary>
        /// <param name="width">The desired rectangle width.</param>
        /// <param name="height">The desired rectangle height.</param>     
        public void ZoomExtents(int width, int height)
        {
            //lock to synchronize access to the page
            lock (SynchronizationObject)
            {
                //start memory transaction
                MemoryTransaction mt = MemoryManager.GetMemoryManager().StartTransaction();

                try
                {
                    //zoom extents
                    OdGsView view = _page.odaDevice.viewAt(0);
                    // The view is zoomed to the extents before ViewRect is set. The setter then
                    // resizes the device and background to width by height and throws for
                    // non-positive sizes.
                    bool zoomed = OdAbstractViewPE.cast(view).zoomExtents(view);

                    ViewRect = new ImGearRectangle(width, height);

                    //redraw
                    Invalidate();
                }
                finally
                {
                    //end memory transaction
                    MemoryManager.GetMemoryManager().StopTransaction(mt);
                }
            }
        }

        /// <summary>
        /// Zooms the camera towards or away from its target.
        /// </summary>
        /// <param name="zoomAmount">Positive amount zooms in, negative amount zooms out.</param> 
        public void Zoom(double zoomAmount)
        {
            lock (SynchronizationObject)
            {
                //start memory transaction
                MemoryTransaction mt = MemoryManager.GetMemoryManager().StartTransaction();

                try
                {
                    //execute
                    _page.odaDevice.viewAt(0).zoom(zoomAmount);

                    //redraw
                    Invalidate();
                }
                finally
                {
                    //end memory transaction
                    MemoryManager.GetMemoryManager().StopTransaction(mt);
                }
            }
        }

        /// <summary>
        /// Zooms the camera towards or away from a point.
        /// </summary>
        /// <param name="zoomAmount">Positive amount zooms in, negative amount zooms out.</param>
        /// <param name="x">The screen x-coordinate of the point.</param> 
        /// <param name="y">The screen y-coordinate of the point.</param>        
        public void Zoom(double zoomAmount, double x, double y)
        {
            //lock to synchronize access to the page
            lock (SynchronizationObject)
            {
                //start memory transaction
                MemoryTransaction mt = MemoryManager.GetMemoryManager().StartTransaction();

                try
                {
                    OdGsView view = _page.odaDevice.viewAt(0);
                    OdGePoint3d point = new OdGePoint3d(view.position());
                    point.transformBy(view.worldToDeviceMatrix());

                    if (view.isPerspective())
                    {
                        if (view.mode() == OdGsView.RenderMode.k2DOptimized)
                            point.set(0.5, 0.5, 0.0).transformBy(view.screenMatrix());
                    }

                    //find dx and dy
                    double dx = point.x;
                    double dy = point.y;
                    dx = x - dx;
                    dy = y - dy;

                    //execute command
                    Pan(-dx, -dy);
                    // As in Roll, the opposite pans on either side make the zoom centre on the
                    // given screen point. Each inner Pan takes the lock again and opens its own
                    // nested transaction.
                    view.zoom(zoomAmount);
                    Pan(dx, dy);

                    //redraw
                    Invalidate();
                }
                finally
                {
                    //end memory transaction
                    MemoryManager.GetMemoryManager().StopTransaction(mt);
                }
            }
        }

        /// <summary>
        /// Pans the camera in screen coordinates.
        /// </summary>
        /// <param name="x">The horizontal displacement value, specified in screen coordinates.</param>
        /// <param name="y">The vertical displacement value, specified in screen coordinates.</param>  
        public void Pan(double x, double y)
        {
            //lock to synchronize access to the page
            lock (SynchronizationObject)
            {
                //start memory transaction
                MemoryTransaction mt = MemoryManager.GetMemoryManager().StartTransaction();

                try
                {
                    //execute
                    OdGsView view = _page.odaDevice.viewAt(0);
                    // The camera is moved opposite to the requested screen offset, which makes the
                    // drawing appear to move by that offset.
                    OdGeVector3d vect = new OdGeVector3d(-x, -y, 0);
                    // Inverting screen times projection maps a screen offset back into view space.
                    // Because this is a vector, only the scale and rotation of the matrices apply,
                    // not their translation.
                    vect.transformBy((view.screenMatrix() * view.projectionMatrix()).invert());
                    // dolly moves the eye point and the target together, so direction and zoom
                    // stay as they were.
                    view.dolly(vect);

                    //redraw
                    Invalidate();
                }
                finally
                {
                    //end memory transaction
                    MemoryManager.GetMemoryManager().StopTransaction(mt);
                }
            }
        }

        /// <summary>
        /// Returns world x and y project coordinate by screen coordinates point.
        /// </summary>
        /// <param name="screenX">The x screen coordinates that converted into world coordinates.</param>
        /// <param name="screenY">The y screen coordinates that converted into world coordinates.</param>                   
        /// <remarks>Returns world x, y project coordinate by screen coordinates point.</remarks>
        public double[] GetWorldCoordinateByScreen(double screenX, double screenY)
        {
            //lock to synchronize access to the page
            lock (SynchronizationObject)
            {
                //start memory transaction
                MemoryTransaction mt = MemoryManager.GetMemoryManager().StartTransaction();

                try
                {
                    OdGsView view = _page.odaDevice.viewAt(0);

                    // This builds a basis at the target: rightV is the unit vector across the
                    // view, and upV is the view's up vector as stored.
                    OdGePoint3d target = view.target();
                    OdGeVector3d viewDir = target - view.position();
                    OdGeVector3d upV = view.upVector();
                    OdGeVector3d rightV = viewDir.crossProduct(upV).normal();
                    OdGePoint3d right = new OdGePoint3d(target);
                    OdGePoint3d up = target + rightV;
                    OdGePoint3d origin = target + upV;
                    OdGeMatrix3d matrix = view.worldToDeviceMatrix();

                    // After this, right holds the projected target, up holds the projected target
                    // + rightV, and origin holds the projected target + upV.
                    up.transformBy(matrix);
                    origin.transformBy(matrix);
                    right.transformBy(matrix);

                    // u and v count screen distance in steps of one rightV and one upV. Example:
                    // target at (400, 300), target + rightV at (410, 300), target + upV at (400,
                    // 290) and screen (420, 280) give u = 2 and v = 2. A zero denominator yields
                    // infinity or NaN.
                    double u = (screenX - right.x) / (up.x - right.x);
                    double v = (screenY - right.y) / (origin.y - right.y);

                    OdGePoint3d worldCoordinate = target + rightV * u + upV * v;
                    // The returned z is always the target's, whatever z the sum above has. The
                    // doubles are copied out before the transaction ends.
                    return new double[] { worldCoordinate.x, worldCoordinate.y, target.z };
                }
                finally
                {
                    //end memory transaction
                    MemoryManager.GetMemoryManager().StopTransaction(mt);
                }

            }
        }

        /// <summary>
        /// Copies this page's window size and camera onto view 0 of deviceEx, so the second device
        /// renders the same view as the page's own.
        /// </summary>
        internal void UpdateDeviceViewProperties(OdGsDevice deviceEx)
        {
            //lock to synchronize access to the page
            lock (SynchronizationObject)
            {
                //start memory transaction
                MemoryTransaction mt = MemoryManager.GetMemoryManager().StartTransaction();

                try
                {
                    OdGsView view = _page.odaDevice.viewAt(0);

                    //update the rendering window size
                    deviceEx.onSize(new OdGsDCRect(ViewRect.Left, ViewRect.Right + 1, ViewRect.Bottom + 1, ViewRect.Top));

                    //update the camera view of the add-on rendering display
                    deviceEx.viewAt(0).setView(view.position(), view.target(), view.upVector(), view.fieldWidth(), view.fieldHeight(),
                        view.isPerspective() ? OdGsView.Projection.kPerspective : OdGsView.Projection.kParallel);
                }
                finally
                {
                    //end memory transaction
                    MemoryManager.GetMemoryManager().StopTransaction(mt);
                }
            }
        }

        #region Private
        /// <summary>
        /// This only marks the device as needing a redraw; the image is not rendered by this call.
        /// </summary>
        private void Invalidate()
        {
            //request OdGsDevice to render the page
            _page.odaDevice.invalidate();
        }


        #endregion
    }
}
