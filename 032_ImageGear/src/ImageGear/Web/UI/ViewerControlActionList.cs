/*
 * Provides the design-time action list for a viewer component and hands every action to the
 * ViewerDesigner it was built with. GetSortedActionItems offers two of the On* methods by name as
 * smart-tag entries. Each On* method forwards to a matching parent method, and all but
 * OnWebConfigured do so only when HttpContext.Current is null, so none of that work runs inside an
 * ASP.NET request. Results come back to the user through message boxes.
 */
using System.ComponentModel.Design;
using System.Windows.Forms;

namespace ImageGear.Web.UI
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class ViewerControlActionList : DesignerActionList
    {
        /// <summary>
        /// Filled on the first call to GetSortedActionItems and reused after that, so the entries
        /// are created once per action list.
        /// </summary>
        private DesignerActionItemCollection items;
        /// <summary>
        /// The designer that does the actual configuration work; the action list itself holds no
        /// configuration state.
        /// </summary>
        private ViewerDesigner parent;		


        /// <summary>
        /// parent is used before the body runs to reach its Component, so a null parent fails at
        /// construction.
        /// </summary>
        public ViewerControlActionList(ViewerDesigner parent) : base(parent.Component)
        {
            this.parent = parent;
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public override DesignerActionItemCollection GetSortedActionItems()
        {
            // The collection is built lazily, and every later call returns the same instance
            // unchanged.
            if(items == null)
            {
                items = new DesignerActionItemCollection();
                // The method names are matched to public methods of this class by reflection, so
                // renaming OnPreII7Config or OnII7IntegratedAppPool breaks these entries. The true
                // argument also shows each entry as a designer verb.
                items.Add(new DesignerActionMethodItem(this, "OnPreII7Config", Properties.Resources.ConfigurePreII7Label, true));
                items.Add(new DesignerActionMethodItem(this, "OnII7IntegratedAppPool", Properties.Resources.ConfigureII7IntegratedAppPoolLabel, true));
            }
            return items;
        }

       
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void OnPreII7Config()
        {
            // A null HttpContext.Current means no web request is being served, so the config files
            // are only touched outside a request.
            if(System.Web.HttpContext.Current == null)
            {
                // A true backup result only shows a notice; on a false result the pre-II7 config
                // is deleted instead.
                if(parent.BackupPreII7Config())
                {
                    System.Windows.Forms.DialogResult result = System.Windows.Forms.MessageBox.Show(Properties.Resources.BackupConfigFileText, Properties.Resources.BackupConfigFileLabel, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    parent.DeletePreII7Config();
                }
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void OnII7IntegratedAppPool()
        {
            if(System.Web.HttpContext.Current == null)
            {
                // Same branching as OnPreII7Config, but the false case also warns the user.
                if(parent.BackupII7IntegratedAppPool())
                {
                    System.Windows.Forms.DialogResult result = System.Windows.Forms.MessageBox.Show(Properties.Resources.BackupConfigFileText, Properties.Resources.BackupConfigFileLabel, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    // The missing-backup notice is shown before the delete runs.
                    System.Windows.Forms.DialogResult result = System.Windows.Forms.MessageBox.Show(Properties.Resources.BackupConfigFileMissingText, Properties.Resources.BackupConfigFileLabel, MessageBoxButtons.OK, MessageBoxIcon.Information);

                    parent.DeleteII7IntegratedAppPool();
                }
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void OnConfigDefaultFileProvider()
        {
            // Passes the provider config path and the section key that ConfigureProvider should
            // use.
            if(System.Web.HttpContext.Current == null)
                parent.ConfigureProvider("Tools/DefaultServices.DefaultFileProvider.config", "fileprovider");
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void OnConfigDefaultSqlProvider()
        {
            if(System.Web.HttpContext.Current == null)
                parent.ConfigureProvider("Tools/DefaultServices.DefaultSqlProvider.config", "fileprovider");
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void OnConfigDefaultErrorLog()
        {
            // Nothing is passed; the parent chooses how the error log is set up.
            if(System.Web.HttpContext.Current == null)
                parent.ConfigureErrorLog();
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void OnConfigurationDrarivanImageGearComponent()
        {
            if(System.Web.HttpContext.Current == null)
                parent.ConfigureImageGearComponent();
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void OnConfigurationDrarivanImageGearPdfComponent()
        {
            if(System.Web.HttpContext.Current == null)
                parent.ConfigureImageGearPdfComponent();
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void OnConfigurationDrarivanImagXpress()
        {
            if(System.Web.HttpContext.Current == null)
                parent.ConfigureImagXpress();
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void OnAspServiceConfigured()
        {
            if(System.Web.HttpContext.Current == null)
            {
                // If the viewer is already configured, only a notice is shown and
                // ConfigureProviders is skipped.
                if(parent.IsViewerConfigured())
                {
                    System.Windows.Forms.DialogResult result;
                    result = MessageBox.Show(Properties.Resources.AspServiceExistsText, Properties.Resources.AspServiceExistsLabel, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                    parent.ConfigureProviders();
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void OnWebConfigured()
        {
            try
            {
                // This action has no HttpContext check. Any exception is caught and its message is
                // shown, so a failure never leaves this method.
                parent.ConfigureWeb();
            } catch(System.Exception ex)
            {
                System.Windows.Forms.DialogResult result = System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }
    }
}
