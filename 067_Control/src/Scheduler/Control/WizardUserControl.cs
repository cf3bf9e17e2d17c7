using System;
using System.Linq;
using UnifiedPlugins;
using Scheduler.Control;
using System.Windows.Forms;

namespace Scheduler.Control
{
    /// <summary>
    /// Base for wizard pages. Derived pages override the virtual members below; by default they
    /// allow moving both ways and never skip.
    /// </summary>
    public class WizardUserControl : UserControl
    {
        /// <summary>
        /// A parameterless constructor lets the Windows Forms designer create the control.
        /// </summary>
        public WizardUserControl()
        {
        }

        /// <summary>
        /// The Id of the page.
        /// </summary>
        public virtual int Id
        {
            // Every page must override Id; the base getter always throws.
            get { throw new InvalidOperationException(); }
        }

        /// <summary>
        /// The string to be displayed on the tab at the top of the wizard control.
        /// </summary>
        public virtual string TabName
        {
            // Every page must override TabName; reading it from the base throws.
            get { throw new InvalidOperationException(); }
        }

        /// <summary>
        /// Null until SetPage is called, and only this assembly can set it.
        /// </summary>
        WizardPage _parent;

        internal WizardPage GetPage()
        {
            return _parent;
        }

        internal void SetPage(WizardPage page)
        {
            _parent = page;
        }

        /// <summary>
        /// An opaque value held for the caller; this class never reads it.
        /// </summary>
        object _clientData;

        internal object GetTag()
        {
            return _clientData;
        }

        internal void SetTag(object clientData)
        {
            _clientData = clientData;
        }

        /// <summary>
        /// Called to see if this page allows the wizard to move to the previous page.
        /// </summary>
        /// <returns>
        /// true - Allow the user to move to the previous page
        /// false - Prevent the user from moving to the previous page.
        /// </returns>
        public virtual bool CanMoveBackward()
        {
            return true;
        }

        /// <summary>
        /// Called to see if it is ok to move to the next page
        /// </summary>
        /// <returns>
        /// true - Allow the user to move to the next page
        /// false - Prevent the user from moving to the next page.
        /// </returns>
        public virtual bool CanMoveForward()
        {
            return true;
        }

        /// <summary>
        /// Called when the page is added to the wizard.
        /// Used to inform the page that it's tabname is about to be displayed.
        /// </summary>
        public virtual void OnAddPage()
        {
        }

        /// <summary>
        /// Called when the user trys to move to the previous page.
        /// Use this to update data on the page
        /// </summary>
        public virtual void OnMoveBackward()
        {
        }

        /// <summary>
        /// Called when the user trys to move to the next page.
        /// Use this to update data on the page
        /// </summary>
        public virtual void OnMoveForward()
        {
        }

        /// <summary>
        /// Called when the page is displayed.
        /// Use this method to initialize the page.
        /// </summary>
        public virtual void OnShowPage()
        {
        }

        /// <summary>
        /// Called when the wizard is at the last "next page".  Use this to see
        /// if you want to skip over this page and move to the next one.
        /// </summary>
        /// <returns></returns>
        public virtual bool ShouldSkipPage()
        {
            // By default a page is never skipped.
            return false;
        }
    }
}
