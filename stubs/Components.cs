// Stand-in for the platform components that the applet creates through ServerApplication.NewComponent,
// and their interfaces, which cannot be had. Each reads its rows from the table of its name in
// ServerApplication.Data; a load that finds no row returns a success with IsNoDataFound set.
namespace Welririx.Resources
{
    using System;
    using System.Data;
    using System.Linq;

    using Welririx.Core;

    public interface IAlertDefinition : IDisposable
    {
        string Code { get; set; }

        int AlertDefnKey { get; set; }

        /// <summary>Loads the alert definition by its code.</summary>
        Result LoadByID();

        /// <summary>Loads the alert definition by its key.</summary>
        Result LoadByKey();
    }

    /// <summary>
    /// Alert definition: table AlertDefinition, columns AlertDefnKey and Code.
    /// </summary>
    public class AlertDefinition : IAlertDefinition
    {
        public string Code { get; set; }

        public int AlertDefnKey { get; set; }

        public Result LoadByID()
        {
            return Load(ServerApplication.Rows("AlertDefinition").FirstOrDefault(r => ServerApplication.Field(r, "Code") == Code));
        }

        public Result LoadByKey()
        {
            return Load(ServerApplication.Rows("AlertDefinition").FirstOrDefault(r => ServerApplication.Field(r, "AlertDefnKey") == AlertDefnKey.ToString()));
        }

        public void Dispose()
        {
        }

        private Result Load(DataRow p_Row)
        {
            if (p_Row == null)
            {
                return Result.NoDataFound;
            }

            Code = ServerApplication.Field(p_Row, "Code");
            AlertDefnKey = Convert.ToInt32(p_Row["AlertDefnKey"]);
            return Result.Success;
        }
    }
}

namespace Welririx.Core.Business.Interfaces
{
    using Welririx.Core;

    public interface ILogType
    {
        string Code { get; set; }

        /// <summary>Loads the log type by its code.</summary>
        Result LoadByID();
    }
}

namespace Welririx.Billing
{
    using System.Linq;

    using Welririx.Core;
    using Welririx.Core.Business.Interfaces;

    /// <summary>
    /// Log type of the billing product: table LogType, column Code.
    /// </summary>
    public class LogType : ILogType
    {
        public string Code { get; set; }

        public Result LoadByID()
        {
            return ServerApplication.Rows("LogType").Any(r => ServerApplication.Field(r, "Code") == Code) ? Result.Success : Result.NoDataFound;
        }
    }
}

namespace Welririx.Core.Interfaces
{
    using Welririx.Core.Data;

    public interface IWelririxEvent
    {
        string ProductFamilyName { get; set; }

        string BusinessObjectName { get; set; }

        string Name { get; set; }

        int EventKey { get; }

        /// <summary>Loads the event by family, business object and name.</summary>
        Result Load();
    }

    public interface IEventHandler
    {
        int HandlerKey { get; }

        string HandlerDisplayName { get; }
    }

    public interface IEventHandlerCollection
    {
        int Count { get; }

        IEventHandler this[int p_iIndex] { get; }

        /// <summary>Loads the handlers that meet every operative of the where clause.</summary>
        Result Load(DBOperativeCollection p_WhereClause);
    }
}

namespace Welririx.Core
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    using Welririx.Core.Data;
    using Welririx.Core.Interfaces;

    /// <summary>
    /// Platform event: table WelririxEvent, columns EventKey, ProductFamilyName, BusinessObjectName and Name.
    /// </summary>
    public class WelririxEvent : IWelririxEvent
    {
        public string ProductFamilyName { get; set; }

        public string BusinessObjectName { get; set; }

        public string Name { get; set; }

        public int EventKey { get; private set; } = NullDefault.IntDefault;

        public Result Load()
        {
            DataRow row = ServerApplication.Rows("WelririxEvent").FirstOrDefault(r =>
                ServerApplication.Field(r, "ProductFamilyName") == ProductFamilyName &&
                ServerApplication.Field(r, "BusinessObjectName") == BusinessObjectName &&
                ServerApplication.Field(r, "Name") == Name);

            if (row == null)
            {
                return Result.NoDataFound;
            }

            EventKey = Convert.ToInt32(row["EventKey"]);
            return Result.Success;
        }
    }

    /// <summary>
    /// Handlers of events: table EventHandler, columns HandlerKey, EventKey and HandlerDisplayName.
    /// </summary>
    public class EventHandlerCollection : IEventHandlerCollection
    {
        private List<IEventHandler> m_Handlers = new List<IEventHandler>();

        public int Count
        {
            get { return m_Handlers.Count; }
        }

        public IEventHandler this[int p_iIndex]
        {
            get { return m_Handlers[p_iIndex]; }
        }

        public Result Load(DBOperativeCollection p_WhereClause)
        {
            m_Handlers = ServerApplication.Rows("EventHandler")
                .Where(r => p_WhereClause.All(o => o.Matches(r)))
                .Select(r => (IEventHandler)new Handler(Convert.ToInt32(r["HandlerKey"]), ServerApplication.Field(r, "HandlerDisplayName")))
                .ToList();

            return m_Handlers.Count > 0 ? Result.Success : Result.NoDataFound;
        }

        private class Handler : IEventHandler
        {
            public Handler(int p_iHandlerKey, string p_sHandlerDisplayName)
            {
                HandlerKey = p_iHandlerKey;
                HandlerDisplayName = p_sHandlerDisplayName;
            }

            public int HandlerKey { get; private set; }

            public string HandlerDisplayName { get; private set; }
        }
    }
}

namespace Welririx.Core.Data
{
    using System.Collections.Generic;
    using System.Data;
    using System.Text.RegularExpressions;

    public enum ComparisonOperator
    {
        EqualTo,
        Like
    }

    /// <summary>
    /// One condition of a where clause: the field named by the last part of the common ID compared with a value.
    /// </summary>
    public class IDOperativeByCommonID
    {
        private readonly string m_sColumn;
        private readonly ComparisonOperator m_Operator;
        private readonly string m_sValue;

        /// <param name="p_sFamily">Product family that owns the field.</param>
        /// <param name="p_sCommonID">Field path, such as "EventHandler.HandlerDisplayName".</param>
        public IDOperativeByCommonID(string p_sFamily, string p_sCommonID, ComparisonOperator p_Operator, object p_objValue)
        {
            m_sColumn = p_sCommonID.Substring(p_sCommonID.LastIndexOf('.') + 1);
            m_Operator = p_Operator;
            m_sValue = System.Convert.ToString(p_objValue);
        }

        /// <summary>
        /// EqualTo compares exactly; Like as SQL does, without case, '%' any run of characters and '_' any one.
        /// </summary>
        internal bool Matches(DataRow p_Row)
        {
            string sField = ServerApplication.Field(p_Row, m_sColumn);

            if (m_Operator == ComparisonOperator.Like)
            {
                string sPattern = "^" + Regex.Escape(m_sValue).Replace("%", ".*").Replace("_", ".") + "$";
                return Regex.IsMatch(sField, sPattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            }

            return sField == m_sValue;
        }
    }

    /// <summary>
    /// Where clause: every operative must hold.
    /// </summary>
    public class DBOperativeCollection : List<IDOperativeByCommonID>
    {
    }
}
