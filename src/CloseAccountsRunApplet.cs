/*
 * Keeps the condition for a scheduled close-accounts task, a CloseAccountsRunTaskCondition held in
 * applet state under one state-value name, and moves it between that state, the form's edit boxes
 * and an XML string. TaskConfig reads and writes the XML. InitialLoad fills the controls from
 * state, and OnValidate and GetCondition read them back, checking each field before storing it.
 * The formula name is resolved to an event handler key, the alert code to an alert definition key,
 * and an entered log code must load as a log type. A formula popup can also fill the formula name
 * and its hidden key directly.
 */
namespace Welririx.Billing
{
    using System;
    using System.Diagnostics;
    using System.Web;
    using System.Web.Security;
    using System.Xml.Serialization;
    using System.Xml;
    using System.IO;
    using System.Text;

    using Welririx.Core;
    using Welririx.Core.AccessControl;
    using Welririx.Core.Business;
    using Welririx.Core.Data;
    using Welririx.Core.Business.Interfaces;
    using Welririx.Core.Security;
    using Welririx.Core.Security.Interfaces;
    using Welririx.Resources;
    using Welririx.UI;
    using Welririx.UI.Web;
    using Welririx.UI.Web.Applets;
    using Welririx.UI.Web.Controls;
    using Welririx.UI.Web.Dispatcher;
    using Welririx.UI.Web.Menu.Interfaces;
    using Welririx.Core.BatchProcessing;
    using Welririx.Core.BatchProcessing.Interfaces;
    using Welririx.UI.Web.Events;
    using Welririx.Core.Interfaces;
 
    public partial class CloseAccountsRunApplet : ContainedVisualApplet, ICalendarBasedTaskApplet
    {
        /// <summary>
        /// Working copy of the condition. Every method that reads its fields either reloads it from
        /// state first or runs inside one that has, so the stored state value is what later calls
        /// see.
        /// </summary>
        private CloseAccountsRunTaskCondition m_CloseAccountsRunConfig = null;

        /// <summary>
        /// Error codes passed to ShowErrorMessage, one for each validated field: days 100, formula
        /// 200, alert 300, log 400.
        /// </summary>
        public int m_iInvalidDaysWithoutTransactions = 100;
        public int m_iInvalidConditionalFormula = 200;
        public int m_iInvalidAlert = 300; 
        public int m_iInvalidLog = 400;
 
        /// <summary>
        /// Name of the condition editor control. PageUrl appends it to PagePath, and
        /// TaskConfigPageName returns it unchanged.
        /// </summary>
        private const string m_CLOSEACCOUNTSRUNTASKCONDITIONAscx = "CloseAccountsRun.ascx";
    
        private const string m_CloseAccountsRunObj = "CloseAccountsRun";
	
        /// <summary>
        /// Moniker of this task. It is passed to the formula popup, and ValidateFormula splits it
        /// into the family and component names that, together with m_EVTNAME, select the event
        /// whose handlers are the valid formulas.
        /// </summary>
        private const string m_BILLING_CLOSEACCOUNTSRUN_Moniker = "Welririx.Billing.CloseAccountsRun";

	    // Event name
        private const string m_EVTNAME = "ConditionFormula";

	    // SV names
        private const string m_SVCLOSEACCOUNTSRUNTASKCONDITION = "CloseAccountsRunTaskCondition";
        /// <summary>
        /// Undecorated control ids; each lookup and assignment passes them through GetDecoratedName
        /// first.
        /// </summary>
        private const string m_DaysWithoutTransactionsEditBox = "ebDaysWithoutTransactions";
        private const string m_ConditionalFormulaEditBox = "ebConditionalFormula";
        /// <summary>
        /// Holds the selected formula's key next to the visible name box. It is set by the popup
        /// callback or by formula validation.
        /// </summary>
        private const string m_HiddenConditionalFormulaEditBox = "ebHiddenConditionalFormulaKey";
        private const string m_FormulaEditorPopupMoniker = "Welririx.EventMaintenance.FormulaPopupApplet";
        private const string m_AccountLogEditBox = "ebLog";
        private const string m_AccountAlertEditBox = "ebAlert";
        private const string m_WELRIRIXEVENTMoniker = "Welririx.Core.WelririxEvent";
        private const string m_EVENTHANDLERSMoniker = "Welririx.Core.EventHandlerCollection";

        /// <summary>
        /// Creates the task condition with its defaults, so that a new task has one to save.
        /// </summary>
        public CloseAccountsRunApplet()
        {
            // A field must exist before SetCloseAccountsRunTaskCondition runs, so its null branch
            // cannot be taken from here and the unchecked result is always the success path.
            m_CloseAccountsRunConfig = new CloseAccountsRunTaskCondition();
            SetCloseAccountsRunTaskCondition();
        }

        /// <summary>
        /// Brings up the formula maintenance screen for selecting conditional formula for task
        /// </summary>
        public Result OnConditionFormulaPopup()
        {
            Result retCode = Result.Success;

            // OnConditionFormulaPopupClosed is registered as the callback. The moniker and event
            // name are passed so that the popup works on the same event that ValidateFormula later
            // searches.
            retCode += CallChildApplet( m_FormulaEditorPopupMoniker,
                                        new EventDelegate(OnConditionFormulaPopupClosed),
                                        true, m_BILLING_CLOSEACCOUNTSRUN_Moniker,
                                        m_EVTNAME, -1, "Close Accounts Conditional Formula Popup" );

            return retCode;
        }


        /// <summary>
        /// Process results from selecting conditional formula
        /// </summary>
        public Result OnConditionFormulaPopupClosed(params object[] p_objSelectedFormula)
        {
            Result retCode = Result.Success;

            // Only a two-value result, with the key first and the name second, is applied. Any
            // other count leaves both boxes unchanged, and values of other types make the casts
            // throw.
            if (p_objSelectedFormula.Length == 2)
            {
                int iFormulaKey = (int)p_objSelectedFormula[0];
                string sFormulaName = (string)p_objSelectedFormula[1];
                // Key and name are written together so they agree. GetControlValues reads the key
                // first, then resolves the name again and overwrites the key with the handler it
                // finds.
                SetControlValueContaining(m_HiddenConditionalFormulaEditBox, iFormulaKey);
                SetControlValueContaining(m_ConditionalFormulaEditBox, sFormulaName);
            }

            return retCode;
        }


        /// <summary>
        /// Gets page URL.
        /// </summary>
        protected override string PageUrl
        {
            // Example: with a PagePath of "/Billing" the result is
            // "/Billing/CloseAccountsRun.ascx".
            get {return PagePath + '/' + m_CLOSEACCOUNTSRUNTASKCONDITIONAscx;}
        }


        /// <summary>
        /// Saves task configuration as a string, used by Batch Process
        /// </summary>
        public string TaskConfig
        {
            get
            {
                XmlSerializer serializer = new XmlSerializer(typeof(CloseAccountsRunTaskCondition));
                StringBuilder sws = new StringBuilder();
                StringWriter tw = new StringWriter(sws);
                Result retCode = Result.Success;

                // Serializes the condition as stored in state, not as the field stood. If the
                // state lookup fails, nothing is written.
                retCode = GetCloseAccountsRunStateValue( m_SVCLOSEACCOUNTSRUNTASKCONDITION, out m_CloseAccountsRunConfig);

                if (retCode.IsSuccess)
                {
                    if( m_CloseAccountsRunConfig != null )
                    {
                        serializer.Serialize(tw, m_CloseAccountsRunConfig);
                    }
                }

                // An empty string when no condition was found in state.
                return sws.ToString();
            }
            set
            {
                XmlSerializer serializer = new XmlSerializer(typeof(CloseAccountsRunTaskCondition));
                StringReader sr = null;

                // An empty string skips deserialization, so the current field is saved back as it
                // is: the constructor's defaults, or the last condition loaded.
                if (value.Length > 0)
                {
                    sr = new StringReader(value);
                    // DTD processing is prohibited and no resolver is set, so input containing a
                    // document type declaration throws an XmlException and no external reference
                    // is fetched.
                    XmlReaderSettings settings = new XmlReaderSettings();
                    settings.DtdProcessing = DtdProcessing.Prohibit;
                    settings.XmlResolver = null;
                    // Malformed XML, or a root element that does not match
                    // CloseAccountsRunTaskCondition, makes Deserialize throw an
                    // InvalidOperationException out of this setter.
                    m_CloseAccountsRunConfig = (CloseAccountsRunTaskCondition)serializer.Deserialize(XmlReader.Create(sr, settings));
                }

                // Saving to state is what makes the new condition visible to InitialLoad,
                // GetCondition and the getter.
                SaveStateValue(m_SVCLOSEACCOUNTSRUNTASKCONDITION, m_CloseAccountsRunConfig);
            }
        }


        /// <summary>
        /// ICalendarBasedTaskApplet.TaskConfigPageName
        /// name of ascx control to edit condition of this task applet
        /// </summary>
        public string TaskConfigPageName
        {
            get { return m_CLOSEACCOUNTSRUNTASKCONDITIONAscx; }
        }


        protected override void CleanUpStateSettings()
        {
            // Base cleanup runs first, then this applet's own condition value is removed from
            // state.
            base.CleanUpStateSettings();
	        ClearStateValue(m_SVCLOSEACCOUNTSRUNTASKCONDITION);
        }


	    public Result InitViewEx(object p_Key, string p_Id, string p_sConfig)
	    {
		    // Uses a task key of 1 when none is given.
		    return InitViewEx(p_Key, p_Id, p_sConfig, 1);
	    }


        public Result InitViewEx(object p_Key, string p_Id, string p_sConfig, int taskKey)
	    {
		    // Passes null as the fifth argument to the five-parameter overload.
		    return InitViewEx(p_Key, p_Id, p_sConfig, taskKey, null);
	    }


        /// <summary>
        /// Loads the task configuration into the form on initial load
        /// </summary>
        protected override Result InitialLoad()
        {
            Result retCode = Result.Success;

            // Controls are filled only when a condition exists. SetControlValues then reloads it
            // from state rather than using this field.
            if( m_CloseAccountsRunConfig != null )
            {
                retCode += SetControlValues();
            }

            return retCode;
        }


        public override Result OnValidate()
        {
            Result retCode = Result.Success;

            // Reads every field from the form into the stored condition. The first field that
            // fails stops the remaining ones.
            retCode += GetControlValues();

            return retCode;
        }


        /// <summary>
        /// Initializes a CloseAccountsRunTaskCondition with default values
        /// </summary>
        private Result SetCloseAccountsRunTaskCondition()
        {
            Result retCode = Result.Success;

            if( m_CloseAccountsRunConfig != null )
            {
                // Both keys start at 1, and the counts, days and alert start at
                // NullDefault.IntDefault. ValidateDaysWithoutTransactions and the alert branch of
                // SetControlValues treat that value as not entered.
                m_CloseAccountsRunConfig.CloseAccountsRunKey = 1;
                m_CloseAccountsRunConfig.ConditionalFormulaKey = 1;
                m_CloseAccountsRunConfig.ConditionalFomulaName = NullDefault.StringDefault;
                m_CloseAccountsRunConfig.DaysWithoutTransactions = NullDefault.IntDefault;
                m_CloseAccountsRunConfig.NumberOfCalculatedAccounts = NullDefault.IntDefault;
                m_CloseAccountsRunConfig.NumberOfExceptionAccounts = NullDefault.IntDefault;
                m_CloseAccountsRunConfig.NumberOfProcessedAccounts = NullDefault.IntDefault;
                m_CloseAccountsRunConfig.IsProcessing = false;
                m_CloseAccountsRunConfig.AccountLog = NullDefault.StringDefault;
                m_CloseAccountsRunConfig.Alert = NullDefault.IntDefault;
                
                // Saved at once so that TaskConfig and GetCondition find a value before the form
                // is ever posted.
                SaveStateValue(m_SVCLOSEACCOUNTSRUNTASKCONDITION, m_CloseAccountsRunConfig);
            }
            else
            {
                // Reached only when the field is null.
                retCode += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "CloseAccountsRunConfig is NULL in SetCloseAccountsRunTaskCondition().");
            }

            return retCode;
        }


        /// <summary>
        /// Retrieves State Value by given State 
        /// And Extract it from State Value.
        /// If the StateValue is not found, an error result is returned.
        /// </summary>
        /// <param name="p_sValueType">input - State value type</param>
        /// <param name="p_objStateValue">output - Action State Value.</param>
        /// <returns>Error Code indicating whether the state value was found.</returns>
        private Result GetCloseAccountsRunStateValue( string p_sValueType, out CloseAccountsRunTaskCondition p_objStateValue)
        {
            Result retCode = Result.Success;
            CloseAccountsRunTaskCondition objStateValue = null;

            // A missing state value gives an error result and a null out value. A stored value of
            // another type would throw on the cast below.
            object objValue = GetStateValue( p_sValueType );

            if (objValue != null)
            {
                objStateValue = (CloseAccountsRunTaskCondition) objValue;
            }
            else
            {
                retCode += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "StateValue NOT FOUND in GetCloseAccountsRunStateValue.");
            }

            p_objStateValue = objStateValue;
            return retCode;
        }


        /// <summary>
        /// ICalendarBasedTaskApplet.GetCondition
        /// </summary>
        /// <param name="scheduleKey">input</param>
        /// <param name="condition">output</param>
        public Result GetCondition(int scheduleKey, out object condition)
        {
            Result retCode = Result.Success;

            // condition stays null unless reading the form and reloading state both succeed.
            condition = null;
            
            // Form values are validated and saved first, so the condition returned is the one just
            // stored.
            retCode = GetControlValues();
            retCode += GetCloseAccountsRunStateValue( m_SVCLOSEACCOUNTSRUNTASKCONDITION, out m_CloseAccountsRunConfig);

            if (retCode.IsSuccess)
            {
                condition = m_CloseAccountsRunConfig;
            }

            return retCode;
        }


        /// <summary>
        /// Gets the relevant value from each control on the page and saves them to the m_CloseAccountsRunConfig object
        /// </summary>
        private Result GetControlValues()
        {
            Result retCode = Result.Success;

            retCode = GetCloseAccountsRunStateValue( m_SVCLOSEACCOUNTSRUNTASKCONDITION, out m_CloseAccountsRunConfig);

            // iValue is reused below for the hidden key. GetFormControlValue always overwrites it,
            // so the days value cannot carry over into the key.
            int iValue = NullDefault.IntDefault;
                       
            // Each field is read, validated and stored only if every earlier step succeeded, so
            // the first error stops all later fields.
            if (retCode.IsSuccess && m_CloseAccountsRunConfig != null)
            {
                retCode += GetFormControlValue(m_DaysWithoutTransactionsEditBox, ref iValue);
                
                if (retCode.IsSuccess)
                {
                    retCode += ValidateDaysWithoutTransactions(iValue);

                    if (retCode.IsSuccess)
                    {
                        m_CloseAccountsRunConfig.DaysWithoutTransactions = iValue;
                    }
                }

                if (retCode.IsSuccess)
                {                    
                    retCode += GetFormControlValue(m_HiddenConditionalFormulaEditBox, ref iValue);                    
                    // An empty hidden box leaves the key already held in the condition.
                    if (retCode.IsSuccess && iValue != NullDefault.IntDefault)
                    {
                        m_CloseAccountsRunConfig.ConditionalFormulaKey = iValue;
                    }
                }
                
                if (retCode.IsSuccess)
                {
                    string sFormulaName = NullDefault.StringDefault;
                    retCode += GetFormControlString(m_ConditionalFormulaEditBox, ref sFormulaName);

                    if (retCode.IsSuccess)
                    {
                        // On a match this lookup overwrites the key just read with the handler's
                        // key, so the name, not the hidden box, decides the key.
                        retCode += ValidateConditionalFormula(sFormulaName);

                        if (retCode.IsSuccess)
                        {
                            m_CloseAccountsRunConfig.ConditionalFomulaName = sFormulaName;
                        }
                    }
                }

                if (retCode.IsSuccess)
                {                    
                    string sLog = NullDefault.StringDefault;

                    retCode += GetFormControlString(m_AccountLogEditBox, ref sLog);                    
                    if (retCode.IsSuccess)
                    {
                        // An entered log code must load as a log type. An empty one is stored as
                        // entered.
                        retCode += ValidateLog(sLog);
                        if (retCode.IsSuccess)
                        {
                            m_CloseAccountsRunConfig.AccountLog = sLog;
                        }
                    }
                }
                
                if (retCode.IsSuccess)
                {
                    string sAlert = NullDefault.StringDefault;
                    int alertKey = NullDefault.IntDefault;
                    // The box shows an alert code, while the condition stores the alert's key.
                    // ValidateAlert converts the code, and an empty box stores
                    // NullDefault.IntDefault, which clears the alert.
                    retCode += GetFormControlString(m_AccountAlertEditBox, ref sAlert);                    
                    if (retCode.IsSuccess)
                    {
                        retCode += ValidateAlert(sAlert, out alertKey);
                        if (retCode.IsSuccess)
                        {
                            m_CloseAccountsRunConfig.Alert = alertKey;
                        }
                    }
                }                
            }

            // State is written only when every step above succeeded.
            if( retCode.IsSuccess )
            {
                SaveStateValue(m_SVCLOSEACCOUNTSRUNTASKCONDITION, m_CloseAccountsRunConfig);
            }

            return retCode;
        }


        /// <summary>
        /// Show local string by message id
        /// </summary>
        /// <param name="p_iErrorCode">Error code to use in display message</param>
        /// <param name="p_sMessageId">Local string messageId</param>
        /// <returns>Success</returns>
        private Result ShowErrorMessage( int p_iErrorCode, string p_sMessageId )
        {
            Result retCode = Result.Success;

            // Without a strings service, the message id itself becomes the message text.
            if( ( ServerApplication.Strings != null ) && ( retCode.IsSuccess ) )
            {
                // On success, LoadLocalString replaces p_sMessageId with the localized text for
                // that id.
                retCode += ServerApplication.Strings.LoadLocalString( ref p_sMessageId, this, p_sMessageId );
            }
            
            // If loading the string fails, that failure is returned in place of the message
            // result.
            if (retCode.IsSuccess)
            {
                // Replaces retCode rather than adding to it. The result carries the field's error
                // code, stop severity and the message text.
                retCode = new Result(p_iErrorCode, ResultSeverity._Stop, p_sMessageId);
            }

            return retCode;
        }


        /// <summary>
        /// Reads a control's value as an int by its undecorated id. A missing control gives a
        /// not-found error and NullDefault.IntDefault as the value.
        /// </summary>
        private Result GetFormControlValue(string p_sControlID, ref int p_iControlValue)
        {
            Result retCode = Result.Success;

            int iValue = NullDefault.IntDefault;
            
            object control = GetControlValue(GetDecoratedName(p_sControlID));

            if (control != null)
            {
                iValue = Converter.CastToInt(control);
            }
            else
            {
                retCode += new Result(this, AppletResultCodes.NOTFOUNDControl, ResultSeverity.Error, "Control " + p_sControlID + " NOT FOUND in GetFormControlValue.");
            }

            // Assigned on both paths, so the caller's variable always receives a fresh value.
            p_iControlValue = iValue;

            return retCode;
        }


        /// <summary>
        /// String counterpart of GetFormControlValue. A missing control yields
        /// NullDefault.StringDefault and a not-found error whose text names GetFormControlValue.
        /// </summary>
        private Result GetFormControlString(string p_sControlID, ref string p_sControlValue)
        {
            Result retCode = Result.Success;

            string sValue = NullDefault.StringDefault;
            
            object control = GetControlValue(GetDecoratedName(p_sControlID));

            if (control != null)
            {
                sValue = Converter.CastToString(control);
            }
            else
            {
                retCode += new Result(this, AppletResultCodes.NOTFOUNDControl, ResultSeverity.Error, "Control " + p_sControlID + " NOT FOUND in GetFormControlValue.");
            }

            p_sControlValue = sValue;

            return retCode;
        }


        /// <summary>
        /// Loads the values of each control into the form
        /// </summary>
        private Result SetControlValues()
        {
            Result retCode = Result.Success;

            // Reloads from state so the controls show the stored condition.
            retCode = GetCloseAccountsRunStateValue( m_SVCLOSEACCOUNTSRUNTASKCONDITION, out m_CloseAccountsRunConfig);

            // Each assignment runs only if the ones before it succeeded.
            if (retCode.IsSuccess && m_CloseAccountsRunConfig != null)
            {
                retCode += AssignValueToControl(m_DaysWithoutTransactionsEditBox, m_CloseAccountsRunConfig.DaysWithoutTransactions);

                if (retCode.IsSuccess)
                {
                    retCode += AssignStringToControl(m_ConditionalFormulaEditBox, m_CloseAccountsRunConfig.ConditionalFomulaName);
                }
                
                if (retCode.IsSuccess)
                {
                    retCode += AssignValueToControl(m_HiddenConditionalFormulaEditBox, m_CloseAccountsRunConfig.ConditionalFormulaKey);
                }

                if (retCode.IsSuccess)
                {
                    retCode += AssignStringToControl(m_AccountLogEditBox, m_CloseAccountsRunConfig.AccountLog);
                }

                // When no alert is set, the alert box is left untouched. Otherwise the stored key
                // is turned back into the alert code for display.
                if (retCode.IsSuccess && m_CloseAccountsRunConfig.Alert != NullDefault.IntDefault)
                {
                    string sCode = NullDefault.StringDefault;
                    using (IAlertDefinition alert = ServerApplication.NewComponent("Welririx.Resources.AlertDefinition", CurrentUser) as IAlertDefinition )
                    {
                        alert.AlertDefnKey = m_CloseAccountsRunConfig.Alert;
                        // retCode is replaced here, not added to, so the load result alone decides
                        // the branch.
                        retCode = alert.LoadByKey();
                        if (retCode.IsSuccess && !retCode.IsNoDataFound)
                        {
                            sCode = alert.Code;
                        }
                        else
                        {
                            // A failed lookup, or one that finds no data, reports InvalidAlert
                            // with code 300.
                            retCode += ShowErrorMessage(m_iInvalidAlert, "InvalidAlert");
                        }
                    }

                    // Also runs after a failed lookup, in which case it writes
                    // NullDefault.StringDefault.
                    retCode += AssignStringToControl(m_AccountAlertEditBox, sCode);
                }
            }
            
            return retCode;
        }


        /// <summary>
        /// Assigns an int value to the control specified by the control id
        /// </summary>
        private Result AssignValueToControl(string p_sControlID, int p_iValue)
        {
            Result retCode = Result.Success;

            retCode += SetControlValue(GetDecoratedName(p_sControlID), p_iValue );

            // A failed set keeps the underlying result and adds a not-found error that names the
            // control.
            if (!retCode.IsSuccess)
            {
                retCode += new Result(this, AppletResultCodes.NOTFOUNDControl, ResultSeverity.Error, "Control not found " + p_sControlID + " in AssignValueToControl().");
            }

            return retCode;
        }


        /// <summary>
        /// Assigns a string value to the control specified by the control id
        /// </summary>
        private Result AssignStringToControl(string p_sControlID, string p_sValue)
        {
            Result retCode = Result.Success;

            // Same pattern as AssignValueToControl, for string values.
            retCode += SetControlValue(GetDecoratedName(p_sControlID), p_sValue );

            if (!retCode.IsSuccess)
            {
                retCode += new Result(this, AppletResultCodes.NOTFOUNDControl, ResultSeverity.Error, "Control not found " + p_sControlID + " in AssignStringToControl().");
            }

            return retCode;
        }
        
        /// <summary>
        /// Error codes used with this applet as the result's source.
        /// </summary>
        private struct AppletResultCodes
        {
                     //                                                       f - FATAL; W - WARNING; i - INFO
            public const long NULLComponent =                                     0;  // fW
            public const long NOTFOUNDControl =                                   1;  // fW
            public static long FAILLoad =                                         3;  // fW
        }

        /// <summary>
        /// Validate days without transactions field
        /// Must not be negative, unless not entered
        /// </summary>
        private Result ValidateDaysWithoutTransactions(int p_iControlValue)
        {
            Result retCode = Result.Success;

            // Example: -5 gives error 100, while 0 and 30 pass. NullDefault.IntDefault, meaning
            // not entered, is accepted without the range check.
            if (p_iControlValue != NullDefault.IntDefault)
            {
                if (p_iControlValue < 0)
                {
                    retCode += ShowErrorMessage(m_iInvalidDaysWithoutTransactions, "InvalidDaysWithoutTransactions");
                }
            }
            
            return retCode;
        }


        /// <summary>
        /// Validate log field
        /// Must exist as a log type
        /// </summary>
        private Result ValidateLog(string p_sControlValue)
        {
            Result retCode = Result.Success;

            // Only an entered code is checked. If the log type component cannot be created, the
            // value passes unchecked.
            if (p_sControlValue != NullDefault.StringDefault)
            {
                ILogType myLogType = ServerApplication.NewComponent( "Welririx.Billing.LogType", CurrentUser) as ILogType;
                if ( myLogType != null )
                {
                    myLogType.Code = p_sControlValue;
                    // Looks the type up by the Code set above. A no-data result counts as invalid,
                    // just like a failure.
                    retCode = myLogType.LoadByID();

                    if (!retCode.IsSuccess || retCode.IsNoDataFound)
                    {
                        retCode += ShowErrorMessage(m_iInvalidLog, "InvalidLog");
                    }
                }
            }

            return retCode;
        }


        /// <summary>
        /// Validate alert field
        /// Must exist
        /// </summary>
        private Result ValidateAlert(string p_sControlValue, out int AlertKey)
        {
            Result retCode = Result.Success;
 
            // Default for an empty code, so clearing the box clears the stored alert.
            AlertKey = NullDefault.IntDefault;
 
            if (p_sControlValue != NullDefault.StringDefault )
            {
                using (IAlertDefinition myAlertDefnType = ServerApplication.NewComponent("Welririx.Resources.AlertDefinition", CurrentUser ) as IAlertDefinition)
                {
                    if( myAlertDefnType != null )
                    {
                        myAlertDefnType.Code = p_sControlValue;
                        // Looks the definition up by code. On a hit, its key is returned through
                        // AlertKey.
                        retCode = myAlertDefnType.LoadByID();

                        if( retCode.IsSuccess && !retCode.IsNoDataFound )
                        {
                            AlertKey = myAlertDefnType.AlertDefnKey;
                        }
                        else
                        {
                            retCode += ShowErrorMessage(m_iInvalidAlert, "InvalidAlert");
                        }
                    }
                }
            }

            return retCode;
        }


        /// <summary>
        /// Do Formula Validation here
        /// </summary>
        private Result ValidateConditionalFormula(string p_sControlValue)
        {
            Result retCode = Result.Success;

            // Only an entered name is validated; an empty one is stored as is.
            if (p_sControlValue != NullDefault.StringDefault)
            {
                int iHandlerKey = NullDefault.IntDefault;
                string sDisplayName = NullDefault.StringDefault;

                // A successful call that leaves iHandlerKey at NullDefault.IntDefault means no
                // handler matched the name.
                retCode += ValidateFormula( CurrentUser, m_BILLING_CLOSEACCOUNTSRUN_Moniker, m_EVTNAME, 
                                            p_sControlValue, out iHandlerKey, out sDisplayName);

                if (retCode.IsSuccess && iHandlerKey != NullDefault.IntDefault)
                {
                    // The hidden box and the condition both take the resolved key, so they stay in
                    // step with the name.
                    SetControlValueContaining(m_HiddenConditionalFormulaEditBox, iHandlerKey);
                    m_CloseAccountsRunConfig.ConditionalFormulaKey = iHandlerKey;

                }
                else
                {
                    // Also reached when the event or handler lookup itself fails.
                    retCode += ShowErrorMessage(m_iInvalidConditionalFormula, "InvalidConditionFormula");
                }
            }

            return retCode;
        }

        /// <summary>
        /// Input: IAccessUser - must be passed as this is a shared applet and we need the real user id
        /// Looks up the event handler with the given display name for the given event
        /// </summary>
        private Result ValidateFormula( IAccessUser objAccessUser,
                                        string p_sMonikerName,
                                        string p_sEventName,
                                        string p_sHandlerDisplayName,
                                        out int p_iHandlerKey,
                                        out string p_sDisplayName)
        {
            Result retCode = Result.Success;
            // Outputs start at the defaults, which the caller reads as not found when the event or
            // a handler cannot be loaded.
            p_iHandlerKey = NullDefault.IntDefault;
            p_sDisplayName = NullDefault.StringDefault;
            
            // If either component cannot be created, the outputs keep their defaults and the
            // result is left as it was.
            IWelririxEvent iWelririxEvent = ServerApplication.NewComponent(m_WELRIRIXEVENTMoniker, objAccessUser) as IWelririxEvent;
            IEventHandlerCollection iEventHandlerLst = ServerApplication.NewComponent(m_EVENTHANDLERSMoniker, objAccessUser) as IEventHandlerCollection;

            if (iWelririxEvent != null)
            {
                // load the event by moniker and event name
                iWelririxEvent.ProductFamilyName = Moniker.GetFamilyName(p_sMonikerName);
                iWelririxEvent.BusinessObjectName = Moniker.GetCompName(p_sMonikerName);                
                iWelririxEvent.Name = p_sEventName;
                retCode += iWelririxEvent.Load();

                if (retCode.IsSuccess && iEventHandlerLst != null)
                {
                    DBOperativeCollection whereClause = new DBOperativeCollection();

                    // WHERE event key equals the loaded event's key
                    whereClause.Add(new IDOperativeByCommonID(
                                            "Core",
                                            "EventHandler.Event.EventKey",
                                            ComparisonOperator.EqualTo,
                                            iWelririxEvent.EventKey));

                    // WHERE handler display name matches the given name
                    whereClause.Add(new IDOperativeByCommonID(
                                            "Core",
                                            "EventHandler.HandlerDisplayName",
                                            ComparisonOperator.Like,
                                            p_sHandlerDisplayName));

                    // The Like comparison receives the display name exactly as entered; no
                    // wildcards are added here.
                    retCode += iEventHandlerLst.Load(whereClause);

                    // With several matches, only the first is used. With none, the outputs keep
                    // their defaults.
                    if (retCode.IsSuccess && iEventHandlerLst.Count > 0)
                    {
                        IEventHandler iEventHandler = iEventHandlerLst[0] as IEventHandler;
                        p_iHandlerKey = iEventHandler.HandlerKey;
                        p_sDisplayName = iEventHandler.HandlerDisplayName;
                    }
                }
            }

            return retCode;
        }
    }
}
