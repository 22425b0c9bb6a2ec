// Stand-in for the platform's ContainedVisualApplet (Welririx.UI.Web.Applets), which cannot be had:
// an applet that keeps its state values, reads and writes the controls of its form, calls child
// applets, and the members by which a host drives it.
namespace Welririx.UI.Web.Applets
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Web.UI;

    using Welririx.Core;
    using Welririx.Core.BatchProcessing.Interfaces;
    using Welririx.Core.Security.Interfaces;
    using Welririx.UI.Web.Events;

    public abstract class ContainedVisualApplet
    {
        private readonly Dictionary<string, object> m_StateValues = new Dictionary<string, object>();
        private readonly Dictionary<string, Control> m_Controls = new Dictionary<string, Control>();
        private EventDelegate m_ChildAppletClosed;

        /// <summary>
        /// User the applet works for; the host hands it in.
        /// </summary>
        public IAccessUser CurrentUser { get; set; }

        /// <summary>
        /// Parameters of the open child applet, null while none is open.
        /// </summary>
        public object[] ChildAppletParameters { get; private set; }

        /// <summary>
        /// Form of the applet, under PagePath.
        /// </summary>
        protected abstract string PageUrl { get; }

        /// <summary>
        /// Folder of the site that holds the applets' forms.
        /// </summary>
        protected string PagePath
        {
            get { return "~"; }
        }

        /// <summary>
        /// Host: loads the form from PageUrl into the page and binds its controls.
        /// </summary>
        public Control LoadForm(TemplateControl p_objPage)
        {
            Control form = p_objPage.LoadControl(PageUrl);
            BindForm(form);
            return form;
        }

        /// <summary>
        /// Host: binds the controls of the form by their IDs.
        /// </summary>
        public void BindForm(Control p_objForm)
        {
            foreach (Control control in p_objForm.Controls)
            {
                if (control.ID != null)
                {
                    m_Controls[GetDecoratedName(control.ID)] = control;
                }

                BindForm(control);
            }
        }

        /// <summary>
        /// Host: closes the open child applet with its result, handed to the delegate it was called with.
        /// </summary>
        public Result CloseChildApplet(params object[] p_objResult)
        {
            EventDelegate closed = m_ChildAppletClosed;
            m_ChildAppletClosed = null;
            ChildAppletParameters = null;
            return closed == null ? Result.Success : closed(p_objResult);
        }

        /// <summary>
        /// Host: closes the applet.
        /// </summary>
        public void CloseApplet()
        {
            CleanUpStateSettings();
        }

        /// <summary>
        /// Hands the config to a task applet's TaskConfig, then loads the form.
        /// </summary>
        public Result InitViewEx(object p_Key, string p_Id, string p_sConfig, int p_iTaskKey, object p_objParameters)
        {
            ICalendarBasedTaskApplet taskApplet = this as ICalendarBasedTaskApplet;

            if (taskApplet != null)
            {
                taskApplet.TaskConfig = p_sConfig;
            }

            return InitialLoad();
        }

        public virtual Result OnValidate()
        {
            return Result.Success;
        }

        protected virtual Result InitialLoad()
        {
            return Result.Success;
        }

        /// <summary>
        /// Drops the state of the base applet: the open child applet.
        /// </summary>
        protected virtual void CleanUpStateSettings()
        {
            m_ChildAppletClosed = null;
            ChildAppletParameters = null;
        }

        /// <summary>
        /// Opens a child applet; the host shows it and closes it through CloseChildApplet.
        /// </summary>
        protected Result CallChildApplet(string p_sMoniker, EventDelegate p_ChildAppletClosed, bool p_bModal, params object[] p_objParameters)
        {
            m_ChildAppletClosed = p_ChildAppletClosed;
            ChildAppletParameters = p_objParameters;
            return Result.Success;
        }

        protected object GetStateValue(string p_sName)
        {
            object objValue;
            return m_StateValues.TryGetValue(p_sName, out objValue) ? objValue : null;
        }

        protected void SaveStateValue(string p_sName, object p_objValue)
        {
            m_StateValues[p_sName] = p_objValue;
        }

        protected void ClearStateValue(string p_sName)
        {
            m_StateValues.Remove(p_sName);
        }

        /// <summary>
        /// Name of a control of this applet's form, by its ID.
        /// </summary>
        protected string GetDecoratedName(string p_sControlID)
        {
            return GetType().Name + "_" + p_sControlID;
        }

        /// <summary>
        /// Text of the named control, or null when the form has none that holds text.
        /// </summary>
        protected object GetControlValue(string p_sDecoratedName)
        {
            ITextControl textControl = FindTextControl(p_sDecoratedName);
            return textControl == null ? null : textControl.Text;
        }

        protected Result SetControlValue(string p_sDecoratedName, object p_objValue)
        {
            ITextControl textControl = FindTextControl(p_sDecoratedName);

            if (textControl == null)
            {
                return new Result(this, 1, ResultSeverity.Error, "Control " + p_sDecoratedName + " NOT FOUND.");
            }

            textControl.Text = Converter.CastToString(p_objValue);
            return Result.Success;
        }

        /// <summary>
        /// Sets the control whose name contains the given ID.
        /// </summary>
        protected Result SetControlValueContaining(string p_sControlID, object p_objValue)
        {
            string sName = m_Controls.Keys.FirstOrDefault(k => k.Contains(p_sControlID));
            return SetControlValue(sName ?? p_sControlID, p_objValue);
        }

        private ITextControl FindTextControl(string p_sDecoratedName)
        {
            Control control;
            m_Controls.TryGetValue(p_sDecoratedName, out control);
            return control as ITextControl;
        }
    }
}
