using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
namespace Blade
{
    /// <summary>
    /// Bridges to a terminal model's plug-in library by reflection. Every call is looked up by a
    /// key of the form "Name(ParamType,ParamType)" and run on the one instance created in
    /// LoadProduct. Until LoadProduct succeeds, every wrapper returns its default (false, 0, empty
    /// or null), because the lookup throws inside InvokeFunction and that exception is caught
    /// there.
    /// </summary>
    public class ProductInvoker
    {
        private Assembly m_assemDll = null;
        private MethodInfo[] m_arrDllMethodInfo = null;
        /// <summary>
        /// The plug-in instance that all mapped methods run on. Static methods ignore it.
        /// </summary>
        private Object m_objClassType = null;
        /// <summary>
        /// Maps each method key to its position in m_arrDllMethodInfo. Example key:
        /// "GetGroupInfo(System.String,System.String,System.Int32,System.String,System.Int32)".
        /// </summary>
        private System.Collections.Hashtable m_htMethodNameAndIndex = null;
        /// <summary>
        /// Constructor for the product class.
        /// </summary>
        public ProductInvoker()
        { 
        }
        /// <summary>
        /// Method for loading the dll and get all the methods information from the DLL and
        /// mapping them into a Info array,
        /// </summary>
        /// <param name="productdllPath">Dll path of the product</param>
        /// <param name="producttypeName">ProductType name [Eg: IND130]</param>
        /// <returns>bool</returns>
        public bool LoadProduct(string productdllPath,string producttypeName, string productXml, string productData, string dataXmlFile)
        {
            try
            {
                // Any failure from here on (a bad path, a type that can't be loaded, or a
                // constructor that throws) ends in the catch and returns false.
                m_assemDll = Assembly.LoadFile(productdllPath);
                Type[] types = m_assemDll.GetTypes();

                Type tyLoadedtype = null;
                foreach (Type ty in types)
                {
                    // The match is on the short type name, without its namespace, and the first
                    // match wins. A type of the same name in another namespace of the library
                    // would be ignored if it came later.
                    if(producttypeName == ty.Name)
                    {
                        tyLoadedtype = ty;
                        break;
                    }
                }
                if (tyLoadedtype == null)
                {
                    return false;
                }
                // The plug-in type must have a constructor taking three strings, in this order.
                // Otherwise CreateInstance throws and the load fails.
                object[] args = new object[]{productXml, productData, dataXmlFile};
                m_objClassType = Activator.CreateInstance(tyLoadedtype, args);
                // DeclaredOnly leaves out inherited methods, so only methods written in the
                // plug-in type itself can be called by name. NonPublic and Static let private and
                // static members be reached as well.
                BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;
                // Get all the methods Info declared in the loaded type
                m_arrDllMethodInfo = tyLoadedtype.GetMethods(flags);
                // Map all the methods names and its Info [Indexes], to invoke a method easily [By method name]
                if(!MapMethodInfoIndexWithName(tyLoadedtype))
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Method to load the product details like scale range , terminal type etc 
        /// and all the other product information like number of major group, groups, vars etc
        /// and shared data like selection values for the enum type vars.
        /// </summary>
        /// <returns></returns>
        public bool LoadProductDetails()
        {
            object objRes = InvokeFunction("LoadProductDetails", null);
            bool bLoadProductDetailsRes = false;
            if(objRes != null)
            {
                // The result is compared by type name, so a non-bool return from the plug-in reads
                // as false instead of throwing on the cast.
                bLoadProductDetailsRes = (objRes.GetType().ToString() == "System.Boolean") ? (bool)objRes : false;
            }
            return bLoadProductDetailsRes;
        }
        /// <summary>
        /// To check whether the group id passed is valid or not
        /// </summary>
        /// <param name="sGroupID">Group id</param>
        /// <returns>bool</returns>
        public bool IsGroupValid(string sGroupID)
        {
            object[] args = new object[1] {sGroupID};
            object objRes = InvokeFunction("IsGroupValid", args);
            bool bIsGroupValidRes = false;
            if(objRes != null)
            {
                bIsGroupValidRes = (objRes.GetType().ToString() == "System.Boolean") ? (bool)objRes : false;
            }
            return bIsGroupValidRes;
        }
        /// <summary>
        /// Method to get the group details
        /// </summary>
        /// <param name="sGroupID">Group id</param>
        /// <param name="sGroupName">Name of the group set based on the id</param>
        /// <param name="iInstance">Instance of the group</param>
        /// <param name="sPermission">Permission for the vars in the group</param>
        /// <param name="iNoVars">Num of vars in the group</param>
        /// <returns>bool</returns>
        public bool GetGroupInfo(string sGroupID, out string sGroupName, out int iInstance, out string sPermission, out int iNoVars)
        {
            // Every slot must hold a value of the declared parameter type, even for out
            // parameters. FrameMethodName builds the lookup key from these runtime types, so 0
            // gives System.Int32 and string.Empty gives System.String, matching the key built from
            // the method's signature.
            object[] args = new object[5];
            args.SetValue(sGroupID, 0);
            args.SetValue(string.Empty, 1);
            args.SetValue(0, 2);
            args.SetValue(string.Empty, 3);
            args.SetValue(0, 4);

            // Reflection writes out and ref results back into the args array, which is why the
            // outputs are read from args after the call.
            object objRes = InvokeFunction("GetGroupInfo", args);
            bool bGetGroupInfoRes = false;
            if(objRes != null)
            {
                bGetGroupInfoRes = (objRes.GetType().ToString() == "System.Boolean") ? (bool)objRes : false;
            }
            sGroupName = args[1] as string;
            sPermission = args[3] as string;
            // If the plug-in leaves a non-int value in this slot, the output falls back to 0.
            iInstance = (args[2].GetType().ToString() == "System.Int32") ? (int)args[2] : 0;
            iNoVars = (args[4].GetType().ToString() == "System.Int32") ? (int)args[4] : 0;
            return bGetGroupInfoRes;
        }
        /// <summary>
        /// Method to check whether the var id passed is valid or not
        /// </summary>
        /// <param name="sVariableID">Variable id</param>
        /// <returns></returns>
        public bool IsVariableValid(string sVariableID)
        {
            object[] args = new object[1] {sVariableID};
            object objRes = InvokeFunction("IsVariableValid", args);
            bool bIsVariableValidRes = false;
            if(objRes != null)
            {
                bIsVariableValidRes = (objRes.GetType().ToString() == "System.Boolean") ? (bool)objRes : false;
            }
            return bIsVariableValidRes;
        }
        /// <summary>
        /// Method to get the var info 
        /// </summary>
        /// <param name="sVariableID">var id</param>
        /// <param name="sVariableName">var name</param>
        /// <param name="sDefaultValue">var default value</param>
        /// <param name="sJustfication">var justification</param>
        /// <param name="sTermType">var terminal type</param>
        /// <param name="iTermLength">var terminal type length</param>
        /// <param name="sFormType">var form type</param>
        /// <param name="iFormLength">var form type length</param>
        /// <param name="bVisible">visible parameter</param>
        /// <returns></returns>
        public bool GetVariableInfo(string sVariableID, out string sVariableName, out string sDefaultValue, out string sJustfication, 
                                    out string sTermType, out int iTermLength, out string sFormType, out int iFormLength, out bool bVisible)
        {
            // Seeded so that the key reads GetVariableInfo(System.String x5, System.Int32,
            // System.String, System.Int32, System.Boolean). The value true in slot 8 only fixes
            // the type.
            object[] args = new object[9];
            args.SetValue(sVariableID, 0);
            args.SetValue(string.Empty, 1);
            args.SetValue(string.Empty, 2);
            args.SetValue(string.Empty, 3);
            args.SetValue(string.Empty, 4);
            args.SetValue(0, 5);
            args.SetValue(string.Empty, 6);
            args.SetValue(0, 7);
            args.SetValue(true, 8);

            object objRes = InvokeFunction("GetVariableInfo", args);
            bool bGetVariableInfoRes = false;
            if (objRes != null)
            {
                bGetVariableInfoRes = (objRes.GetType().ToString() == "System.Boolean") ? (bool)objRes : false;
            }
            sVariableName = args[1] as string;
            sDefaultValue = args[2] as string;
            sJustfication = args[3] as string;
            sTermType = args[4] as string;
            sFormType = args[6] as string;

            iTermLength = (args[5].GetType().ToString() == "System.Int32") ? (int)args[5] : 0;
            iFormLength = (args[7].GetType().ToString() == "System.Int32") ? (int)args[7] : 0;
            bVisible = (args[8].GetType().ToString() == "System.Boolean") ? (bool)args[8] : false;
            return bGetVariableInfoRes;
        }
        /// <summary>
        /// Method to get the default value of the var based on the var id
        /// </summary>
        /// <param name="sVariableID">Variable id</param>
        /// <param name="id">Parameter id</param>
        /// <returns></returns>
        public string GetDefaultValue(string sVariableID, byte id)
        {
            // id stays a byte, so the key carries System.Byte. Passing an int here would look up a
            // different signature.
            object[] args = new object[2] {sVariableID, id};
            object objRes = InvokeFunction("GetDefaultValue", args);
            string sDefaultValue = "";
            if (objRes != null)
            {
                // A non-string result becomes null here. Only a null result keeps the empty
                // string.
                sDefaultValue = objRes as string;
            }
            return sDefaultValue;
        }
        /// <summary>
        /// Method to get the current value of the var based on the var id
        /// </summary>
        /// <param name="sVariableID"></param>
        /// <param name="nArrayIndex"></param>
        /// <returns></returns>
        public string GetCurrentValue(string sVariableID, int nArrayIndex)
        {
            // The plug-in's overloads are told apart only by argument runtime types. This int
            // makes the key GetCurrentValue(System.String,System.Int32).
            object[] args = new object[2] { sVariableID, nArrayIndex };
            object objRes = InvokeFunction("GetCurrentValue", args);
            string sCurrentValue = "";
            if (objRes != null)
            {
                sCurrentValue = objRes as string;
            }
            return sCurrentValue;
        }
        /// <summary>
        /// Method to get the current value of the var based on the var id
        /// </summary>
        /// <param name="sVariableID"></param>
        /// <param name="getStoredValue"></param>
        /// <returns></returns>
        public string GetCurrentValue(string sVariableID, bool getStoredValue)
        {
            // The bool makes the key GetCurrentValue(System.String,System.Boolean), which selects
            // the other plug-in overload.
            object[] args = new object[2] { sVariableID, getStoredValue };
            object objRes = InvokeFunction("GetCurrentValue", args);
            string sCurrentValue = "";
            if (objRes != null)
            {
                sCurrentValue = objRes as string;
            }
            return sCurrentValue;
        }
        /// <summary>
        /// Method to get all the values of a var based on its id.
        /// </summary>
        /// <param name="sVariableID">Var id</param>
        /// <returns></returns>
        public string GetAllValues(string sVariableID)
        {
            object[] args = new object[1] {sVariableID};
            object objRes = InvokeFunction("GetAllValues", args);
            string sAllvalues = "";
            if(objRes != null)
            {
                sAllvalues = objRes as string;
            }
            return sAllvalues;
        }
        /// <summary>
        /// Method to var range based on the var id, from, count
        /// </summary>
        /// <param name="sVariableID">Var id</param>
        /// <param name="iFrom"> From value</param>
        /// <param name="iCount">Counter</param>
        /// <returns></returns>
        public System.Collections.Specialized.StringCollection GetVariableRange(string sVariableID, int iFrom, int iCount)
        {
            object[] args = new object[3] {sVariableID, iFrom, iCount};
            object objRes = InvokeFunction("GetVariableRange", args);
            System.Collections.Specialized.StringCollection colVariableRange = null;
            if (objRes != null)
            {
                // Only an exact StringCollection is accepted. Any other result type, or a failed
                // call, gives null.
                colVariableRange = objRes.GetType().ToString() == "System.Collections.Specialized.StringCollection" ? (System.Collections.Specialized.StringCollection) objRes : null;
            }
            return colVariableRange;
        }
        /// <summary>
        /// Method to get the Enum data list for the shared var value
        /// </summary>
        /// <param name="sSharedVar">Shared var value</param>
        /// <param name="nFrom">From value</param>
        /// <param name="nCount">Counter</param>
        /// <returns></returns>
        public System.Collections.Specialized.StringCollection GetEnumRangeValue(string sSharedVar, int nFrom, int nCount)
        {
            object[] args = new object[3] { sSharedVar, nFrom, nCount }; ;
            object objRes = InvokeFunction("GetEnumRangeValue", args);
            System.Collections.Specialized.StringCollection colEnumVariableRange = null;
            if (objRes != null)
            {
                colEnumVariableRange = objRes.GetType().ToString() == "System.Collections.Specialized.StringCollection" ? (System.Collections.Specialized.StringCollection)objRes : null;
            }
            return colEnumVariableRange;
        }
        /// <summary>
        /// Method to get the shared data actual and display value for the shared data
        /// </summary>
        /// <param name="sharedData">Shared value</param>
        /// <param name="shdataActualValue">Actual value</param>
        /// <param name="shdataDispValue">Actual display value</param>
        /// <returns></returns>
        public bool GetSharedDataActualAndDispValue(string sharedData, ref string shdataActualValue, ref string shdataDispValue)
        {
            // The incoming ref values are sent to the plug-in and then replaced by whatever it
            // leaves in the array.
            object[] args = new object[3] { sharedData, shdataActualValue, shdataDispValue };
            object objRes = InvokeFunction("GetSharedDataActualAndDispValue", args);
            shdataActualValue = args[1] as string;
            shdataDispValue = args[2] as string;
            bool bSharedDataActualAndDispValue = false;
            if (objRes != null)
            {
                bSharedDataActualAndDispValue = (objRes.GetType().ToString() == "System.Boolean") ? (bool)objRes : false;
            }
            return bSharedDataActualAndDispValue;
        }
        /// <summary>
        /// Method to validate the var id and value
        /// </summary>
        /// <param name="sVariableID">Var id</param>
        /// <param name="sValue">Value</param>
        /// <returns></returns>
        public bool ValidateData(string sVariableID, string sValue)
        {
            object[] args = new object[2] { sVariableID, sValue };
            object objRes = InvokeFunction("ValidateData", args);
            bool bValidateData = false;
            if (objRes != null)
            {
                bValidateData = (objRes.GetType().ToString() == "System.Boolean") ? (bool)objRes : false;
            }
            return bValidateData;
        }
        /// <summary>
        /// Method to set the string value for the var id and array index
        /// </summary>
        /// <param name="sVariableID">Var id</param>
        /// <param name="nArrayIndex">Array index</param>
        /// <param name="sValue">value</param>
        /// <returns></returns>
        public bool SetVariable(string sVariableID, int nArrayIndex, string sValue)
        {
            // Three arguments select SetVariable(System.String,System.Int32,System.String). The
            // two-argument overload below maps to a separate plug-in method.
            object[] args = new object[3] { sVariableID, nArrayIndex, sValue };
            object objRes = InvokeFunction("SetVariable", args);
            bool bSetVariable = false;
            if(objRes != null)
            {
                bSetVariable = (objRes.GetType().ToString() == "System.Boolean") ? (bool)objRes : false;
            }
            return bSetVariable;
        }
        /// <summary>
        /// Method to set the string value for the var id
        /// </summary>
        /// <param name="sVariableID">Var id</param>
        /// <param name="sValue">Value</param>
        /// <returns></returns>
        public bool SetVariable(string sVariableID, string sValue)
        {
            object[] args = new object[2] { sVariableID,  sValue };
            object objRes = InvokeFunction("SetVariable", args);
            bool bSetVariable = false;
            if (objRes != null)
            {
                bSetVariable = (objRes.GetType().ToString() == "System.Boolean") ? (bool)objRes : false;
            }
            return bSetVariable;
        }
        /// <summary>
        /// Method to read product data from the given data xn file
        /// </summary>
        /// <param name="sFileName"></param>
        /// <returns></returns>
        public bool ReadFromDataXML(string sFileName)
        {
            object[] args = new object[1] {sFileName};
            object objRes = InvokeFunction("ReadFromDataXML", args);
            bool bReadFromDataXML = false;
            if (objRes != null)
            {
                bReadFromDataXML = (objRes.GetType().ToString() == "System.Boolean") ? (bool)objRes : false;
            }
            return bReadFromDataXML;
        }
        /// <summary>
        /// Method to create the data xml file with the product data which is loaded from the terminal.
        /// </summary>
        /// <param name="sFileName"></param>
        /// <returns></returns>
        public bool WriteToDataXML(string sFileName)
        {
            object[] args = new object[1] {sFileName};
            object objRes = InvokeFunction("WriteToDataXML", args);
            bool bWriteToDataXML = false;
            if (objRes != null)
            {
                bWriteToDataXML = (objRes.GetType().ToString() == "System.Boolean") ? (bool)objRes : false;
            }
            return bWriteToDataXML;
        }
        /// <summary>
        /// Forwards to the plug-in's ClearUpdateValues with no arguments, under the key
        /// "ClearUpdateValues()". Any result is discarded.
        /// </summary>
        public void ClearUpdateValues()
        {
            // A null argument array frames the key with empty brackets, "ClearUpdateValues()".
            InvokeFunction("ClearUpdateValues", null);
        }
        /// <summary>
        /// Method to pass the data recieved from the terminal to the dll for validation.
        /// </summary>
        /// <param name="sData"></param>
        /// <returns></returns>
        public bool ProcessDataFromTerminal(string sData)
        {
            object[] args = new object[1] {sData};
            object objRes = InvokeFunction("ProcessDataFromTerminal", args);
            bool bProcessDataFromTerminal = false;
            if (objRes != null)
            {
                bProcessDataFromTerminal = (objRes.GetType().ToString() == "System.Boolean") ? (bool)objRes : false;
            }
            return bProcessDataFromTerminal;
        }
        /// <summary>
        /// Method to get all the sub group id's and names based on the major group id
        /// </summary>
        /// <param name="sMajorGroup">Major group id</param>
        /// <param name="scGroupID">Sub group ids</param>
        /// <param name="scGroupName">Sub group names</param>
        /// <returns></returns>
        public int GetSubGroupsInfo(string sMajorGroup, out System.Collections.Specialized.StringCollection scGroupID, out System.Collections.Specialized.StringCollection scGroupName)
        {
            object[] args = new object[3] {sMajorGroup, new System.Collections.Specialized.StringCollection(), new System.Collections.Specialized.StringCollection()};
            object objRes = InvokeFunction("GetSubGroupsInfo", args);
            // The plug-in is expected to fill these out slots with StringCollection objects. The
            // return value is the count the plug-in reports, or 0 if it reports none.
            scGroupID = args[1].GetType().ToString() == "System.Collections.Specialized.StringCollection"
                        ? (System.Collections.Specialized.StringCollection)args[1] : null;
            scGroupName = args[2].GetType().ToString() == "System.Collections.Specialized.StringCollection"
                        ? (System.Collections.Specialized.StringCollection)args[2] : null;
            int iGetSubGroupsInfo = 0;
            if(objRes != null)
            {
                iGetSubGroupsInfo = (objRes.GetType().ToString() == "System.Int32") ? (int)objRes : 0;
            }
            return iGetSubGroupsInfo;
        }
        /// <summary>
        /// Method to get all the var info based on the group id
        /// </summary>
        /// <param name="sGroupID">Sub grow id</param>
        /// <param name="scVariableID">Var ids </param>
        /// <param name="scVariableName">Var names</param>
        /// <returns></returns>
        public int GetAllVariablesInfo(string sGroupID, out System.Collections.Specialized.StringCollection scVariableID, out System.Collections.Specialized.StringCollection scVariableName)
        {
            object[] args = new object[3] { sGroupID, new System.Collections.Specialized.StringCollection(), new System.Collections.Specialized.StringCollection() };
            object objRes = InvokeFunction("GetAllVariablesInfo", args);
            scVariableID = args[1].GetType().ToString() == "System.Collections.Specialized.StringCollection"
                        ? (System.Collections.Specialized.StringCollection)args[1] : null;
            scVariableName = args[2].GetType().ToString() == "System.Collections.Specialized.StringCollection"
                        ? (System.Collections.Specialized.StringCollection)args[2] : null;
            int iGetAllVariablesInfo = 0;
            if(objRes != null)
            {
                iGetAllVariablesInfo = (objRes.GetType().ToString() == "System.Int32") ? (int)objRes : 0;
            }
            return iGetAllVariablesInfo;
        }
        /// <summary>
        /// Method to get all the major group id's and name
        /// </summary>
        /// <param name="scMajorGroupID">Major group ids</param>
        /// <param name="scMajorGroupName">major group name </param>
        /// <returns></returns>
        public int GetMajorGroupsInfo(out System.Collections.Specialized.StringCollection scMajorGroupID, out System.Collections.Specialized.StringCollection scMajorGroupName)
        {
            object[] args = new object[2] { new System.Collections.Specialized.StringCollection(), new System.Collections.Specialized.StringCollection() };
            object objRes = InvokeFunction("GetMajorGroupsInfo", args);
            scMajorGroupID = args[0].GetType().ToString() == "System.Collections.Specialized.StringCollection"
                        ? (System.Collections.Specialized.StringCollection)args[0] : null;
            scMajorGroupName = args[1].GetType().ToString() == "System.Collections.Specialized.StringCollection"
                        ? (System.Collections.Specialized.StringCollection)args[1] : null;
            int iGetMajorGroupsInfo = 0;
            if(objRes != null)
            {
                iGetMajorGroupsInfo = (objRes.GetType().ToString() == "System.Int32") ? (int)objRes : 0;
            }
            return iGetMajorGroupsInfo;
        }
        /// <summary>
        /// Method to check whether product data is modified or not
        /// </summary>
        /// <returns></returns>
        public bool IsDataModified()
        {
            object objRes = InvokeFunction("IsDataModified", null);
            bool bIsDataModified = false;
            if(objRes != null)
            {
                bIsDataModified = (objRes.GetType().ToString() == "System.Boolean") ? (bool)objRes : false;
            }
            return bIsDataModified;
        }
        /// <summary>
        /// Setter and getter for checking and setting the terminal connected or not
        /// </summary>
        public bool TerminalConnected
        {
            get
            {
                object[] args = new object[0] { };
                // Property accessors are compiled as get_ and set_ methods, so they are reached
                // through the same name lookup. An empty array gives the key
                // "get_TerminalConnected()".
                object objRes = InvokeFunction("get_TerminalConnected", args);
                bool TermConnected = false;
                if (objRes != null)
                {
                    // This cast assumes a bool result. A value of any other type throws here,
                    // outside InvokeFunction's catch.
                    TermConnected = (bool)objRes;
                }
                return TermConnected;
            }
            set
            {
                object[] args = new object[1] { value };
                // The key is built from value's runtime type,
                // "set_TerminalConnected(System.Boolean)".
                InvokeFunction("set_TerminalConnected", args);
            }
        }
        /// <summary>
        /// Setter and getter for Product notes
        /// </summary>
        public string Notes
        {
            get
            {
                object[] args = new object[0] { };
                object objRes = InvokeFunction("get_Notes", args);
                string sNotes = "";
                if (objRes != null)
                {
                    sNotes = objRes as string ;
                }
                return sNotes;
            }
            set
            {
                object[] args = new object[1] { value };
                InvokeFunction("set_Notes", args);
            }
        }
        /// <summary>
        /// Setter and getter for Product created date
        /// </summary>
        public string CreatedDate
        {
            get
            {
                object[] args = new object[0] { };
                object objRes = InvokeFunction("get_CreatedDate", args);
                string sCreatedDate = "";
                if (objRes != null)
                {
                    sCreatedDate = objRes as string;
                }
                return sCreatedDate;
            }
            set
            {
                object[] args = new object[1] { value };
                InvokeFunction("set_CreatedDate", args);
            }
        }
        /// <summary>
        /// Setter and getter for Product modified date
        /// </summary>
        public string ModifiedDate
        {
            get
            {
                object[] args = new object[0] { };
                object objRes = InvokeFunction("get_ModifiedDate", args);
                string sModifiedDate = "";
                if (objRes != null)
                {
                    sModifiedDate = objRes as string;
                }
                return sModifiedDate;
            }
            set
            {
                object[] args = new object[1] { value };
                InvokeFunction("set_ModifiedDate", args);
            }
        }
        /// <summary>
        /// Setter and getter to set and get the user
        /// </summary>
        public string User
        {
            get
            {
                object[] args = new object[0] { };
                object objRes = InvokeFunction("get_User", args);
                string sUser = "";
                if (objRes != null)
                {
                    sUser = objRes as string;
                }
                return sUser;
            }
            set
            {
                object[] args = new object[1] { value };
                InvokeFunction("set_User", args);
            }
        }
        /// <summary>
        /// Setter and getter for Checksum
        /// </summary>
        public string CheckSum
        {
            get
            {
                object[] args = new object[0] { };
                object objRes = InvokeFunction("get_CheckSum", args);
                string sCheckSum = "";
                if (objRes != null)
                {
                    sCheckSum = objRes as string;
                }
                return sCheckSum;
            }
            set
            {
                object[] args = new object[1] { value };
                InvokeFunction("set_CheckSum", args);
            }
        }
        /// <summary>
        /// Setter and getter for product saved file version
        /// </summary>
        public string SavedFileVersion
        {
            get
            {
                object[] args = new object[0] { };
                object objRes = InvokeFunction("get_SavedFileVersion", args);
                string sSavedFileVersion = "";
                if (objRes != null)
                {
                    sSavedFileVersion = objRes as string;
                }
                return sSavedFileVersion;
            }
            set
            {
                object[] args = new object[1] { value };
                InvokeFunction("set_SavedFileVersion", args);
            }
        }
        /// <summary>
        /// Method to create the method name and its index(in the loaded type) in a hashtable structure,
        /// So that any methods in the dll can easily be invokable using the InvokeFunction and passing the
        /// MethodName as arguments.
        /// </summary>
        /// <param name="tyLoadedType"></param>
        /// <returns>bool</returns>
        private bool MapMethodInfoIndexWithName(Type tyLoadedType)
        {
            // With no declared methods, nothing could be called, so the load is treated as failed.
            if (m_arrDllMethodInfo.Length <= 0)
            {
                return false;
            }

            try
            {
                System.Collections.Specialized.StringCollection strcolInterfaceNames = new System.Collections.Specialized.StringCollection();
                // Explicit interface implementations are named with the interface's full name in
                // front, so those names are collected for stripping below.
                Type[] tyarrIntrerfaces = tyLoadedType.GetInterfaces();
                foreach (Type tyInterface in tyarrIntrerfaces)
                {
                    strcolInterfaceNames.Add(tyInterface.FullName);
                }
                
                m_htMethodNameAndIndex = new System.Collections.Hashtable();
                
                int nLoopCount = 0;
                string sMethodName = "";
                foreach (MethodInfo miMethodInfo in m_arrDllMethodInfo)
                {
                    sMethodName = miMethodInfo.Name;
                    // Remove interface name in the method name
                    RemoveInterfaceName(ref sMethodName, strcolInterfaceNames);
                    AddParameterInfoInMethodName(ref sMethodName, miMethodInfo);
                    // Hashtable.Add throws on a duplicate key. Two methods that reduce to the same
                    // name and parameter types end in the catch, and LoadProduct returns false.
                    m_htMethodNameAndIndex.Add(sMethodName, nLoopCount);
                    // The stored value is the method's position in m_arrDllMethodInfo, so the
                    // array must not be reordered after mapping.
                    nLoopCount++;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "MethodInfo map error",MessageBoxButtons.OK,MessageBoxIcon.Warning);
                return false;
            }
            return true;

        }
        private bool RemoveInterfaceName(ref string sMethodName, System.Collections.Specialized.StringCollection strcolInterfaceNames)
        {
            if (sMethodName.Length <= 0)
            {
                return false;
            }
            try
            {
                int nIndex = 0;

                foreach (string sInterfaceName in strcolInterfaceNames)
                {
                    // Every interface name found in the method name is removed.
                    if ((nIndex = sMethodName.IndexOf(sInterfaceName)) != -1)
                    {
                        // The +1 also drops the dot after the interface name. Example:
                        // "Ns.IProduct.Load" with "Ns.IProduct" removed becomes "Load".
                        sMethodName = sMethodName.Remove(nIndex, sInterfaceName.Length + 1);
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "MethodInfo map error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            return true;
        }
        private bool AddParameterInfoInMethodName(ref string sMethodName, MethodInfo miMethodInfo)
        {
            if (sMethodName.Length <= 0)
            {
                return false;
            }
            try
            {
                int nLoopCount = 0;
                string sTypeName = "";
                // By-ref parameter types print with a trailing '&', for example "System.String&".
                // Trimming it lets out and ref parameters match the plain runtime type of the
                // value placed in the args array.
                char[] trimCharsToRemove = { '&', ' ' };
                ParameterInfo[] prmInfo = miMethodInfo.GetParameters();
                // The format built here must match FrameMethodName exactly: a comma between types
                // and no spaces. Otherwise no call would find its key.
                sMethodName += '(';
                foreach (ParameterInfo prmParam in prmInfo)
                {
                    sTypeName = prmParam.ParameterType.ToString();
                    // Remove unwanted characters from the parameter type name. Normally it ends with & with a space.
                    // which is unnecessary for us.
                    sTypeName = sTypeName.TrimEnd(trimCharsToRemove);
                    if (nLoopCount > 0)
                    {
                        sMethodName += ',';
                    }
                    sMethodName += sTypeName; ;
                    nLoopCount++;
                }
                sMethodName += ')';
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "MethodInfo map error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            return true;
        }
        /// <summary>
        /// This internal method is used to invoke the methods existing in the loaded dll.
        /// </summary>
        /// <param name="sMethodName">Method name</param>
        /// <param name="arrParams">Parameters to send to the methods</param>
        /// <returns></returns>
        private Object InvokeFunction(string sMethodName, object[] arrParams)
        {
            // Any exception from the lookup or from the invoked method is swallowed, and callers
            // see null. Only a missing key is shown to the user.
            if (sMethodName.Length <= 0)
            {
                return null;
            }

            Object objRes = null;
            try
            {
                // Turns the bare name into the full lookup key, so the caller's argument runtime
                // types choose among overloads.
                FrameMethodName(ref sMethodName, arrParams);
                if (!m_htMethodNameAndIndex.ContainsKey(sMethodName))
                {
                    MessageBox.Show("This key not exists in the hash table", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return null;
                }
                // Keys are only added together with their index in MapMethodInfoIndexWithName, so
                // the stored value is always an int.
                int nIndex = (int)m_htMethodNameAndIndex[sMethodName];
                if (nIndex <= m_arrDllMethodInfo.Length)
                {
                    objRes = m_arrDllMethodInfo[nIndex].Invoke(m_objClassType, arrParams);
                }
            }
            catch (Exception)
            {
                return null;
            }

            return objRes;
        }
        /// <summary>
        /// Method to frame the method name based on the argument type
        /// </summary>
        /// <param name="sMethodName">Method name</param>
        /// <param name="arrParams">Parameters</param>
        /// <returns></returns>
        private bool FrameMethodName(ref string sMethodName, object[] arrParams)
        {
            // The key is built from runtime types, not declared types. An argument of a derived
            // type yields that type's name, not the parameter's name.
            if (sMethodName.Length <= 0)
            {
                return false;
            }
            sMethodName += '(';
            if (arrParams != null)
            {
                int nLoopCount = 0;
                foreach (object arg in arrParams)
                {
                    if (nLoopCount > 0)
                    {
                        sMethodName += ',';
                    }
                    // Must use the same ToString form as AddParameterInfoInMethodName. Example:
                    // the args {"G1", 0} give "(System.String,System.Int32)".
                    sMethodName += arg.GetType().ToString(); ;
                    nLoopCount++;
                }
            }
            sMethodName += ')';
            return true;
        }

    }
}
