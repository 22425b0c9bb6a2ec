// Stand-in for the platform's controls, delegates and interfaces that the applet and its form use,
// which cannot be had. The controls are the real System.Web ones under the platform's names.
namespace Welririx.UI.Web.Controls
{
    using System.Web.UI.WebControls;

    public class EditBox : TextBox
    {
    }

    public class GroupArea : Panel
    {
    }

    public class Label : System.Web.UI.WebControls.Label
    {
    }
}

namespace Welririx.UI.Web.Events
{
    using Welririx.Core;

    /// <summary>
    /// Called with the result of a child applet when it closes.
    /// </summary>
    public delegate Result EventDelegate(params object[] p_objParameters);
}

namespace Welririx.Core.Security.Interfaces
{
    /// <summary>
    /// Signed-in user of the platform.
    /// </summary>
    public interface IAccessUser
    {
    }
}

namespace Welririx.Core.BatchProcessing.Interfaces
{
    using Welririx.Core;

    /// <summary>
    /// Applet that edits the condition of a scheduled batch task.
    /// </summary>
    public interface ICalendarBasedTaskApplet
    {
        /// <summary>Condition as the XML the batch process reads.</summary>
        string TaskConfig { get; set; }

        /// <summary>Form that edits the condition.</summary>
        string TaskConfigPageName { get; }

        Result GetCondition(int scheduleKey, out object condition);

        Result InitViewEx(object p_Key, string p_Id, string p_sConfig);
    }
}

// Namespaces of the platform that the applet imports and that hold nothing it uses.
namespace Welririx.Core.AccessControl { internal static class NamespaceDoc { } }
namespace Welririx.Core.Business { internal static class NamespaceDoc { } }
namespace Welririx.Core.Security { internal static class NamespaceDoc { } }
namespace Welririx.Core.BatchProcessing { internal static class NamespaceDoc { } }
namespace Welririx.UI { internal static class NamespaceDoc { } }
namespace Welririx.UI.Web { internal static class NamespaceDoc { } }
namespace Welririx.UI.Web.Dispatcher { internal static class NamespaceDoc { } }
namespace Welririx.UI.Web.Menu.Interfaces { internal static class NamespaceDoc { } }
