using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Xml;
using System.Xml.Serialization;
using Communication.Core;
using Communication.GUI;
using log4net;

namespace Modules.Core
{
    /// <summary>
    /// Base class contains variables and methods for POS comunications
    /// </summary>
    public abstract class POSClient
    {
        protected static readonly Regex DEFAULTVALUE_REGEX = new Regex(@"^[+-][0-9]*$", RegexOptions.IgnoreCase);

        protected static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public const string TABLE_TABLESINFO = "tablesInfo";
        public const string TABLE_COLUMNSINFO = "columnInfo";

        public const string COLUMN_TABLESINFONAME = "name";
        public const string COLUMN_COLUMNSINFONAME = "name";

        public const double PTUZWVALUE = 100d;
        public const double PTUNAVALUE = 101d;

        /// <summary>
        /// Name of the client (POS model), such as FT6000, SK5200, ...
        /// </summary>
        public string strName;

        /// <summary>
        /// Dataset with whole data definition
        /// </summary>
        public DataSet dataSet;

        public Dictionary<string, List<ValidationRule>> validationRules;

        /// <summary>
        /// Warning rules validation
        /// </summary>
        public Dictionary<string, List<ValidationRule>> warningRules; // <ColumnName, RulesList>

        /// <summary>
        /// Info rules validation
        /// </summary>
        public Dictionary<string, List<ValidationRule>> infoRules; // <ColumnName, RulesList>

        public Dictionary<string, List<ValidationRule>> hintRules; // <ColumnName, RulesList>

        /// <summary>
        /// Data converters used when transforming device data to POS data
        /// </summary>
        public Dictionary<string, IValueConverter> converters; // <ColumnName, Converter>

        /// <summary>
        /// Communication options for POS link
        /// </summary>
        public Communication.Core.CommOptions commOptions;

        /// <summary>
        /// Encoding used for communicating with device
        /// </summary>
        public Encoding encoding;

        /// <summary>
        /// Menu for selecting tables
        /// </summary>
        List<KeyValuePair<string, List<string>>> menu;

        /// <summary>
        /// Order with which data is send to device
        /// </summary>
        public Dictionary<string, string> ordersSend;

        /// <summary>
        /// Order with which all data is read from device
        /// </summary>
        public Dictionary<string, string> ordersReadAll;

        /// <summary>
        /// Order with which some data is read from device
        /// </summary>
        public Dictionary<string, string> ordersReadRange;

        /// <summary>
        /// Order with which data is deleted from device
        /// </summary>
        public Dictionary<string, string> ordersDel;

        /// <summary>
        /// Interface to communication link
        /// </summary>
        public abstract Link POSLink { get; }

        /// <summary>
        /// Is this client able to override non fiscal order 
        /// </summary>
        /// <remarks>
        /// For example, if true, POS can turn off printing of headers, footers, logo, etc.
        /// </remarks>
        public virtual bool OverrideNonFisalOrders { get { return false; } }

        /// <summary>
        /// Cable schemas supported by this client
        /// </summary>
        public virtual List<CableSchemaDescription> CableSchemas
        {
            get
            {
                return new List<CableSchemaDescription>();
            }
        }

        /// <summary>
        /// Do we have any changes commited to memory
        /// </summary>
        public bool IsModified { get { return IsModifiedExportedTables(); } }



        /// <summary>
        /// Menu getter method
        /// </summary>
        public List<KeyValuePair<string, List<string>>> Menu
        {
            get { return menu; }
        }

        /// <summary>
        /// Should we inherit base definition
        /// </summary>
        protected virtual bool InheritBaseDefinition
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Tables that should be skipped, when trying to inherit from base definition
        /// </summary>
        protected virtual List<string> DontInheritTables
        {
            get
            {
                return new List<string>();
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        protected POSClient()
        {
            this.strName = "n/a";
            InitializeClient();
        }

        /// <summary>
        /// Initializes client
        /// </summary>
        /// <remarks>
        /// Sets up validation rules, converters, initializes encoding, orders, dataset
        /// </remarks>
        protected void InitializeClient()
        {
            //initialize validation rules
            validationRules = new Dictionary<string, List<ValidationRule>>();
            warningRules = new Dictionary<string, List<ValidationRule>>();
            infoRules = new Dictionary<string, List<ValidationRule>>();
            hintRules = new Dictionary<string, List<ValidationRule>>();

            //initialize converters
            converters = new Dictionary<string, IValueConverter>();

            //inicialize orders
            ordersSend = new Dictionary<string, string>();
            ordersReadAll = new Dictionary<string, string>();
            ordersReadRange = new Dictionary<string, string>();
            ordersDel = new Dictionary<string, string>();

            //initialize encoding
            encoding = Encoding.GetEncoding(1250);

            menu = new List<KeyValuePair<string, List<string>>>();

            dataSet = new DataSet();
        }

        /// <summary>
        /// Accept all changes in dataset
        /// </summary>
        /// <remarks>
        /// Changes are not sent to device
        /// </remarks>
        public void AcceptChanges()
        {
            dataSet.AcceptChanges();
        }

        /// <summary>
        /// Accept all changes in selected tables
        /// </summary>
        /// <remarks>
        /// Changes are not sent to device
        /// </remarks>
        /// <param name="tables">Collection of dataset table names</param>
        /// <exception cref="System.ArgumentNullException">tables is null</exception> 
        public void AcceptChanges(IEnumerable tables)
        {
            if (tables == null)
                throw new ArgumentNullException("tables");

            foreach (object tableName in tables)
                if (tableName != null && dataSet.Tables.Contains(tableName.ToString()))
                    dataSet.Tables[tableName.ToString()].AcceptChanges();
        }

        /// <summary>
        /// List of devices that are supported by this client
        /// </summary>
        public virtual DeviceVersion[] GetSupportedDevices()
        {
            return ((LinkBase)this.POSLink).SupportedDevices;
        }

        /// <summary>
        /// Gets images for POS models
        /// </summary>
        /// <returns>Dictionary with <DeviceVersion,Image path></returns>
        public virtual Dictionary<DeviceVersion, string> GetDevicesImages()
        {
            return new Dictionary<DeviceVersion, string>(0);
        }

        public virtual string GetErrorMessage(int errorCode)
        {
            return this.POSLink.GetErrorMessage(errorCode);
        }

        /// <summary>
        /// Checks PCs time with POS time
        /// </summary>
        /// <param name="cashTime">POSs time</param>
        /// <returns>Warning for different time or <see cref="string.Empty"/> if there is no significant difference</returns>
        public virtual string CheckTimeWithLocal(DateTime cashTime)
        {
            DateTime now = DateTime.Now;
            TimeSpan diff = now.Subtract(cashTime).Duration();

            if ( diff.TotalMinutes > 5 )
                return String.Format("UWAGA! Różnica do czasu systemowego wynosi {0} minut", Math.Round(diff.TotalMinutes));

            return String.Empty;
        }

        #region Send
        /// <summary>
        /// Sends selected datatable
        /// </summary>
        /// <param name="dataSet">Original dataset</param>
        /// <param name="selected">Table to send</param>
        /// <param name="where">Name of the original datatable, needed for looking up APIorder</param>
        /// <returns></returns>
        public virtual CommResult SendSelected(DataSet dataSet, DataTable selected, string where)
        {         
            return this.SendAll(selected, where);
        }

        /// <summary>
        /// Sends all rows from and to dev from data table
        /// </summary>
        /// <param name="dataSet">Original dataset</param>
        /// <param name="where">Name of the original datatable, needed for looking up APIorder</param>
        /// <exception cref="System.ArgumentNullException">If dataSet or where is null</exception>
        /// <returns></returns>
        public virtual CommResult SendAll(DataSet dataSet, string where)
        {
            if (dataSet == null)
                throw new ArgumentNullException("dataSet");
            if (where == null)
                throw new ArgumentNullException("where");

            return this.SendAll(dataSet.Tables[where], where);
        }

        protected virtual CommResult SendAll(DataTable table, string where)
        {
            return SendAll(ordersSend[where], table);
        }

        protected virtual CommResult SendAll(string order, DataTable tab)
        {
            return Send(order, createPackage(tab));
        }

        /// <summary>
        /// Sends data list to dev
        /// </summary>
        /// <param name="order"></param>
        /// <param name="input"></param>
        public virtual CommResult Send(string order, List<IList<object>> input)
        {
            return new WindowedLink(this.POSLink, null).Execute(order, input, null, this.commOptions, this.encoding, null);
        }

        protected List<IList<object>> createPackage(DataTable tab)
        {
            List<IList<object>> package = new List<IList<object>>();

            foreach (DataRow row in tab.Rows)
            {
                if (row.RowState == DataRowState.Deleted)
                    continue;
                IList<object> values = new List<object>();
                foreach (DataColumn col in tab.Columns)
                {
                    Type type = tab.Columns[col.ColumnName].DataType;
                    Object convertedValue = "";
                    if (row[col.ColumnName] != null && row[col.ColumnName].ToString() != "")
                        convertedValue = Convert.ChangeType(row[col.ColumnName], type);
                    values.Add(convertedValue);
                }
                package.Add(values);
            }

            return package;
        }
        #endregion

        #region Read
        /// <summary>
        /// Gets all rows from dev
        /// </summary>
        /// <param name="dataSet">Original dataset</param>
        /// <param name="what">Name of the original datatable, needed for looking up APIorder</param>
        /// <returns>DataSet Containing 1 table with up to date info</returns>
        /// <exception cref="System.ArgumentNullException">If dataSet or what is null</exception>
        public virtual DataSet GetAll(DataSet dataSet, string what)
        {
            if (dataSet == null)
                throw new ArgumentNullException("dataSet");
            if (what == null)
                throw new ArgumentNullException("what");

            DataSet newData = new DataSet();
            DataTable newTable = GetAll(dataSet.Tables[what], what);
            newData.Tables.Add(newTable);

            return newData;
        }

        protected virtual DataTable GetAll(DataTable tab, string what)
        {
            DataTable datatable = tab.Copy(); //cloning whole table structure
            datatable.Rows.Clear();     //deleting rows from new datatable
            List<IList<object>> input = Get(ordersReadAll[what], null);
            ListToDataTable(input, datatable);

            return datatable;
        }

        /// <summary>
        /// Gets rows from dev for a specified range
        /// </summary>
        /// <param name="dataSet">Original dataset</param>
        /// <param name="start">Range from</param>
        /// <param name="end">Range to</param>
        /// <param name="what">Name of the original datatable, needed for looking up APIorder</param>
        /// <returns>DataSet Containing 1 table with up to date info</returns>
        public virtual DataSet GetRange(DataSet dataSet, int start, int end, string what)
        {
            if (dataSet == null)
                throw new ArgumentNullException("dataSet");
            if (what == null)
                throw new ArgumentNullException("what");

            DataSet newDataSet = new DataSet();
            DataTable newTable = dataSet.Tables[what].Copy(); //cloning whole table structure
            newTable.Rows.Clear();     //deleting rows from new datatable
            List<IList<object>> input = GetRange(ordersReadRange[what], start, end);
            ListToDataTable(input, newTable);
            newDataSet.Tables.Add(newTable);

            return newDataSet;
        }

        protected List<IList<object>> GetRange(string order, int start, int end)
        {
            ListDictionary options = new ListDictionary();
            options["From"] = start;
            options["To"] = end;

            return this.Get(order, options);
        }

        protected List<IList<object>> Get(string order, ListDictionary options)
        {
            return this.Get(order, null, options);
        }

        protected List<IList<object>> Get(string order, List<IList<object>> inputs, ListDictionary options)
        {
            List<IList<object>> outputs = new List<IList<object>>();            
            CommResult result = new WindowedLink(this.POSLink, null).Execute(order, inputs, outputs, this.commOptions, this.encoding, options);
            
            if (result.IsError)
                throw new Exception(result.ToString()); 

            return outputs;
        }

        protected void ListToDataTable(List<IList<object>> input, DataTable output)
        {
            for (int i = 0; i < input.Count; i++)
            {
                int j = 0;
                DataRow row = output.NewRow();
                foreach (DataColumn col in output.Columns)
                {
                    Type type = output.Columns[col.ColumnName].DataType;
                    Object convertedValue = "";
                    try
                    {
                        convertedValue = Convert.ChangeType(input[i][j], type);
                    }
                    catch (Exception ex)
                    {
                        Log.Error("List to data conversion error", ex);
                        if (type.Equals(typeof(Boolean)))
                            convertedValue = DBNull.Value;
                        if (type.Equals(typeof(double)))
                            convertedValue = "0";
                    }
                    if (convertedValue != null && convertedValue.ToString() != "")
                        row[col.ColumnName] = convertedValue;

                    j++;
                }
                output.Rows.Add(row);
            }
        }
        #endregion

        #region Del
        public virtual CommResult Delete(List<IList<object>> ids, string where)
        {
            return this.Delete(ordersDel[where], ids);
        }
        protected CommResult Delete(string order, List<IList<object>> input)
        {            
            return new WindowedLink(this.POSLink, null).Execute(order, input, null, this.commOptions, this.encoding, null);
        }
        #endregion

        /// <summary>
        /// To be implemented by clients
        /// When all rows are read, this method can help if POS has read-only files 
        ///     with an import function, than that file type can be implemented, 
        ///     overriden and overwritten in POSclient implementation
        /// </summary>
        /// <param name="row">Row to be imported</param>
        /// <param name="tableName">Table name</param>
        /// <returns>true when request was successfull</returns>
        public virtual bool ImportRow(DataRow row, string tableName)
        {
          return true;
        }

        /// <summary>
        /// To be implemented by clients
        /// </summary>
        /// <param name="dataSet">Dataset with data</param>
        /// <param name="table">Table name</param>
        public virtual void Export(DataSet dataSet, string table)
        {
        }

        protected bool IsModifiedExportedTables()
        {
            DataRowState states = DataRowState.Added | DataRowState.Deleted | DataRowState.Modified;
            foreach (DataRow tableInfo in DataSetHelper.GetExportableTables(this.dataSet, false))
            {
                DataTable table = this.dataSet.Tables[tableInfo[POSClient.COLUMN_TABLESINFONAME].ToString()];
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    if ((table.Rows[i].RowState & states) != 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Read definition from parent class and import all rows from it if they are missing
        /// </summary>
        /// <param name="source"></param>
        protected virtual void ReadBaseDefinition(POSClient source)
        {
            DataTable myTablesInfo = dataSet.Tables[POSClient.TABLE_TABLESINFO];
            DataTable myColumnInfos = dataSet.Tables[POSClient.TABLE_COLUMNSINFO];

            HashSet<string> tableNames = new HashSet<string>();
            foreach (DataRow tableInfo in myTablesInfo.Rows)
                tableNames.Add(tableInfo[POSClient.COLUMN_TABLESINFONAME].ToString());

            HashSet<string> importedTables = new HashSet<string>();
            List<string> dontInheritTables = this.DontInheritTables;
            foreach (DataRow tableInfo in source.dataSet.Tables[POSClient.TABLE_TABLESINFO].Rows)
            {
                string tableName = tableInfo[POSClient.COLUMN_TABLESINFONAME].ToString();

                if (!tableNames.Contains(tableName) && !dontInheritTables.Contains(tableName))
                {
                    myTablesInfo.ImportRow(tableInfo);
                    importedTables.Add(tableInfo[POSClient.COLUMN_TABLESINFONAME].ToString());
                }
            }

            foreach (DataRow columnInfo in source.dataSet.Tables[POSClient.TABLE_COLUMNSINFO].Rows)
            {
                string tableName = DataSetHelper.GetTableName(columnInfo);

                if (importedTables.Contains(tableName))
                    myColumnInfos.ImportRow(columnInfo);
            }
        }

        /// <summary>
        /// Deserializes client from xml resource manifest
        /// </summary>
        /// <remarks>
        /// Loads xml data definition for client from xmlData folder using client type name
        /// </remarks>
        public virtual void ReDeserializeXml()
        {
            Log.DebugFormat("Redeserialize {0}", strName);
            this.InitializeClient();
            this.InitializeDataSet();
            ReadXml(this, false, false, false, new HashSet<string>());
            this.AcceptChanges();
        }

        /// <summary>
        /// Loads xml data definition for client from xmlData folder using client type name
        /// </summary>
        public virtual void DeserializeXml()
        {
            this.InitializeDataSet();
            ReadXml(this, false, false, false, new HashSet<string>());
            this.AcceptChanges();
        }

        /// <summary>
        /// Number of warning messages for specific table
        /// </summary>
        /// <param name="tableName">Name of the table in dataset</param>
        /// <returns>Number of warnings</returns>
        /// <exception cref="System.ArgumentNullException">tableName is null</exception>        
        public virtual int GetWarningsCount(string tableName)
        {
            if (tableName == null)
                throw new ArgumentNullException("tableName");

            if (!dataSet.Tables.Contains(tableName))
                return 0;

            DataTable table = dataSet.Tables[tableName];
            List<KeyValuePair<int, List<ValidationRule>>> columnList = new List<KeyValuePair<int, List<ValidationRule>>>();
            for (int i = 0; i < table.Columns.Count; i++)
            {
                if (warningRules.ContainsKey(table.Columns[i].ColumnName))
                    columnList.Add(new KeyValuePair<int, List<ValidationRule>>(i, warningRules[table.Columns[i].ColumnName]));
            }

            if (columnList.Count == 0)
                return 0;

            Int32 rowsWithErrors = 0;
            foreach (DataRow row in table.Select())
                foreach (KeyValuePair<int, List<ValidationRule>> p in columnList)
                    foreach (ValidationRule rule in p.Value)
                    {
                        ValidationResult vr = rule.Validate(row[p.Key], CultureInfo.InvariantCulture);
                        if (!vr.IsValid)
                        {
                            rowsWithErrors++;
                            break;
                        }
                    }

            return rowsWithErrors;
        }

        /// <summary>
        /// Number of info messages for specific table
        /// </summary>
        /// <param name="tableName">Name of the table in dataset</param>
        /// <returns>Number of info messages</returns>
        /// <exception cref="System.ArgumentNullException">tableName is null</exception>        
        public virtual int GetInfosCount(string tableName)
        {
            if (tableName == null)
                throw new ArgumentNullException("tableName");

            if (!dataSet.Tables.Contains(tableName))
                return 0;

            DataTable table = dataSet.Tables[tableName];
            List<KeyValuePair<int, List<ValidationRule>>> columnList = new List<KeyValuePair<int, List<ValidationRule>>>();
            for (int i = 0; i < table.Columns.Count; i++)
            {
                if (infoRules.ContainsKey(table.Columns[i].ColumnName))
                    columnList.Add(new KeyValuePair<int, List<ValidationRule>>(i, infoRules[table.Columns[i].ColumnName]));
            }

            if (columnList.Count == 0)
                return 0;

            Int32 rowsWithErrors = 0;
            foreach (DataRow row in table.Select())
                foreach (KeyValuePair<int, List<ValidationRule>> p in columnList)
                    foreach (ValidationRule rule in p.Value)
                    {
                        ValidationResult vr = rule.Validate(row[p.Key], CultureInfo.InvariantCulture);
                        if (!vr.IsValid)
                        {
                            rowsWithErrors++;
                            break;
                        }
                    }

            return rowsWithErrors;
        }

        #region Deserialize
        #region InitializeDataSet
        /// <summary>
        /// Create structure for dataSet.
        /// </summary>
        protected virtual void InitializeDataSet()
        {
            DataSet dataSet = new DataSet();
            DataTable tableInfos = dataSet.Tables.Add(POSClient.TABLE_TABLESINFO);

            tableInfos.Columns.Add("name", typeof(string));
            tableInfos.Columns.Add("canExport", typeof(bool));
            tableInfos.Columns.Add("readOnly", typeof(bool));
            tableInfos.Columns.Add("canAddRows", typeof(bool));
            tableInfos.Columns.Add("button", typeof(string));
            tableInfos.Columns.Add("windowType", typeof(string));
            tableInfos.Columns.Add("canReadAll", typeof(bool));
            tableInfos.Columns.Add("canReadRange", typeof(bool));
            tableInfos.Columns.Add("canSend", typeof(bool));
            tableInfos.Columns.Add("canDelete", typeof(bool));
            tableInfos.Columns.Add("uniqueColumn", typeof(string));
            tableInfos.Columns.Add("foreignTable", typeof(string));
            tableInfos.Columns.Add("order", typeof(int));
            tableInfos.Columns.Add("isReadOnly", typeof(bool));
            tableInfos.Columns.Add("notInFiscal", typeof(bool));
            tableInfos.Columns.Add("onSend", typeof(string));
            tableInfos.Columns.Add("onDelete", typeof(string));
            tableInfos.Columns.Add("onRead", typeof(string));
            tableInfos.Columns.Add("canTextExport", typeof(bool));
            tableInfos.Columns.Add("canCSVExport", typeof(bool));
            tableInfos.Columns.Add("canPDFExport", typeof(bool));
            tableInfos.Columns.Add("availableIn", typeof(string));
            tableInfos.Columns.Add("notAvailableIn", typeof(string));
            tableInfos.Columns.Add("executeButtonCaption", typeof(string));
            tableInfos.Columns.Add("sendButtonCaption", typeof(string));
            tableInfos.Columns.Add("readButtonCaption", typeof(string));
            tableInfos.Columns.Add("sideGroupWidth", typeof(int));

            DataTable columnInfos = dataSet.Tables.Add(POSClient.TABLE_COLUMNSINFO);

            columnInfos.Columns.Add("name");
            columnInfos.Columns.Add("displayName");
            columnInfos.Columns.Add("displayImg");
            columnInfos.Columns.Add("displayVal");
            columnInfos.Columns.Add("values");
            columnInfos.Columns.Add("StringFormat");
            columnInfos.Columns.Add("onSide", typeof(bool));
            columnInfos.Columns.Add("sideGroup");
            columnInfos.Columns.Add("length", typeof(int));
            columnInfos.Columns.Add("foreignKey");
            columnInfos.Columns.Add("foreignTable");
            columnInfos.Columns.Add("main", typeof(Boolean));
            columnInfos.Columns.Add("dependsOn");
            columnInfos.Columns.Add("dependVal");
            columnInfos.Columns.Add("groupName");
            columnInfos.Columns.Add("isDisabled", typeof(bool));
            columnInfos.Columns.Add("isSameRow", typeof(bool));
            columnInfos.Columns.Add("isUnique", typeof(bool));
            columnInfos.Columns.Add("columnWidth", typeof(int));
            columnInfos.Columns.Add("order", typeof(int));
            columnInfos.Columns["order"].AutoIncrement = true;
            columnInfos.Columns["order"].AutoIncrementSeed = 1000;
            columnInfos.Columns.Add("skipCols", typeof(int));
            columnInfos.Columns.Add("control", typeof(string));
            columnInfos.Columns.Add("tooltip", typeof(string));
            columnInfos.Columns.Add("visible", typeof(bool));

            this.dataSet = dataSet;
        }
        #endregion

        #region Xml
        protected virtual void ReadXml(POSClient client, bool skipMenu, bool skipDataStructure, bool skipDefaultData, HashSet<string> skipTables)
        {
            Type type = client.GetType();
            Assembly asm = type.Assembly;


            string resourceName = "xmlData." + type.Name + ".xml";            
            using (Stream stream = ResourceStreamLoader.GetManifestResourceStream(asm, type, resourceName))
            {
                if (stream != null)
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(stream);
                    ReadXml(client, doc, skipMenu, skipDataStructure, skipDefaultData, skipTables);

                    return;
                }
            }

            Log.ErrorFormat("Resource {0} not found in {1}", resourceName, type.Name);
        }

        protected void SetAttributeTable(XmlNode xmlNode, DataRow tabInfoRow, string tableName, Dictionary<string, string> orders, string attributeName, string optionalAttribute)
        {
            if (xmlNode.Attributes[attributeName] != null)
            {
                if (orders != null)
                    orders[tableName] = xmlNode.Attributes[attributeName].Value;
                if (!String.IsNullOrEmpty(optionalAttribute))
                    tabInfoRow[optionalAttribute] = true;
            }
        }

        protected virtual void ReadXmlMenu(XmlNode xmlNode, HashSet<string> skipTables)
        {
            foreach (XmlNode menuNode in xmlNode.ChildNodes)
            {
                if (menuNode.NodeType == XmlNodeType.Comment)
                    continue;

                List<String> items = new List<String>();
                string headerName = menuNode.Attributes["header"].Value;

                foreach (XmlNode buttonNode in menuNode.ChildNodes)
                {
                    string tableName = buttonNode.Attributes["table"].Value;

                    if (ModulesContext.IsLiteVersion)
                    {
                        if (buttonNode.Attributes["lite"] == null || !buttonNode.Attributes["lite"].Value.Equals("true", StringComparison.OrdinalIgnoreCase))
                            skipTables.Add(tableName);
                    }

                    if (!skipTables.Contains(tableName))
                        items.Add(tableName);
                }

                if (items.Count > 0)
                    menu.Add(new KeyValuePair<string, List<string>>(headerName, items));
            }
        }

        protected virtual void ReadXmlDataSet(XmlNode xmlNode, HashSet<string> skipTables, HashSet<string> addedTables, DataSet ds, DataTable tableInfos, DataTable columnInfos)
        {
            //for each table
            foreach (XmlNode nodeTable in xmlNode.ChildNodes)
            {
                if (nodeTable.NodeType == XmlNodeType.Comment)
                    continue;

                string tableName = nodeTable.Attributes["name"].Value;
                if (!skipTables.Contains(tableName))
                {
                    addedTables.Add(tableName);

                    //create table
                    ds.Tables.Add(tableName);
                    DataRow tabInfoRow = tableInfos.NewRow();
                    bool dataAdded = false;

                    //set table attributes
                    SetAttributeTable(nodeTable, tabInfoRow, tableName, ordersSend, "orderSend", "canSend");
                    SetAttributeTable(nodeTable, tabInfoRow, tableName, ordersReadAll, "orderRead", "canReadAll");
                    SetAttributeTable(nodeTable, tabInfoRow, tableName, ordersReadRange, "orderReadRange", "canReadRange");
                    SetAttributeTable(nodeTable, tabInfoRow, tableName, ordersDel, "orderDel", "canDelete");

                    if (nodeTable.Attributes["canRead"] != null) 
                        tabInfoRow["canReadAll"] = nodeTable.Attributes["canRead"].Value;

                    foreach (DataColumn col in tableInfos.Columns)
                        if (nodeTable.Attributes[col.ColumnName] != null)
                        {
                            tabInfoRow[col.ColumnName] = nodeTable.Attributes[col.ColumnName].Value;
                            dataAdded = true;
                        }

                    if (nodeTable.Attributes["orderNo"] != null)
                        tabInfoRow["order"] = nodeTable.Attributes["orderNo"].Value;
                    else
                        tabInfoRow["order"] = ds.Tables.Count;

                    if (dataAdded)
                        tableInfos.Rows.Add(tabInfoRow);

                    foreach (XmlNode nodeColumn in nodeTable.ChildNodes)
                        ReadNodeColumn(ds, nodeColumn, tableName, columnInfos, tabInfoRow);

                    //adding event handlers
                    ds.Tables[tableName].RowChanged += // add handler for field attributes change some rows
                        new System.Data.DataRowChangeEventHandler(POSClient_RowChanged);
                }
            }
        }

        protected virtual void ReadXmlDefaultData(XmlNode xmlNode, HashSet<string> skipTables, DataSet ds)
        {
            //for each table data
            foreach (XmlNode nodeTable in xmlNode.ChildNodes)
            {
                if (nodeTable.NodeType == XmlNodeType.Comment)
                    continue;

                string tableName = nodeTable.Attributes["name"].Value;

                if (skipTables.Contains(tableName))
                    continue;

                if (!ds.Tables.Contains(tableName))
                {
                    Log.ErrorFormat("Invalid table in default data {0}", tableName);
                    continue;
                }

                //for each row
                foreach (XmlNode nodeRow in nodeTable.ChildNodes)
                {
                    DataRow newRow = ds.Tables[tableName].NewRow();

                    //for each column
                    foreach (XmlNode nodeField in nodeRow.ChildNodes)
                    {
                        newRow[DataSetHelper.GetColumnName(tableName, nodeField.Name)] = nodeField.InnerText;
                    }

                    ds.Tables[tableName].Rows.Add(newRow);
                }
            }
        }

        protected virtual void ReadXml(POSClient deserializingClient, XmlDocument doc, bool skipMenu, bool skipDataStructure, bool skipDefaultData, HashSet<string> skipTables)
        {
            DataSet ds = this.dataSet;
            DataTable tableInfos = dataSet.Tables[TABLE_TABLESINFO];
            DataTable columnInfos = dataSet.Tables[TABLE_COLUMNSINFO];

            HashSet<string> addedTables = new HashSet<string>();

            //for each menu element or data structure element
            foreach (XmlNode node in doc.DocumentElement)
            {
                if (!skipMenu && node.Name == "Menu")
                {
                    ReadXmlMenu(node, skipTables);
                }
                else if (!skipDataStructure && node.Name == "DataSetStructure")
                {
                    ReadXmlDataSet(node, skipTables, addedTables, ds, tableInfos, columnInfos);
                }
                else if (!skipDefaultData && node.Name == "DefaultData")
                {
                    ReadXmlDefaultData(node, skipTables, ds);
                }
            }

            //inherit parent definition adding latest tables/menu
            if (deserializingClient.InheritBaseDefinition)
            {
                Type baseType = deserializingClient.GetType().BaseType;
                if (IsValidPOSClientType(baseType))
                {
                    var baseDefinition = POSClient.CreatePOSClient(baseType, false);

                    if ( baseDefinition != null)
                    {
                        skipTables.UnionWith(deserializingClient.DontInheritTables);
                        skipTables.UnionWith(addedTables);
                        ReadXml(baseDefinition, true, false, false, skipTables);
                    }
                }
            }
        }

        void POSClient_RowChanged(object sender, DataRowChangeEventArgs e)
        {
            if (e.Action == DataRowAction.Add)
            {
                e.Row.ItemArray = e.Row.ItemArray; //so that the autoincrement values are filled in
            }
        }

        protected void ReadNodeColumn(DataSet ds, XmlNode nodeColumn, string tableName, DataTable columnInfos, DataRow tabInfoRow)
        {
            DataColumn newColumn = ReadNodeNewColumn(nodeColumn, tableName);

            ReadNodeColumnAutoInc(nodeColumn, newColumn);
            if (newColumn.DataType.Equals(typeof(Boolean)))
                newColumn.DefaultValue = false;
            if (newColumn.DataType.Equals(typeof(double)))
                newColumn.DefaultValue = 0.0;
            if (newColumn.DataType.Equals(typeof(int)) && !newColumn.AutoIncrement)
                newColumn.DefaultValue = 0;

            ReadNodeColumnDefaultValue(nodeColumn, newColumn);

            ds.Tables[tableName].Columns.Add(newColumn);

            List<ValidationRule> validateList = new List<ValidationRule>(); //list of validation rules for a column
            DataRow columnInfo = ReadNodeColumnInfo(nodeColumn, tableName, columnInfos, validateList);

            ReadNodeColumnForeignKey(tableName, ds, columnInfo, tabInfoRow);
            ReadNodeColumnConverter(nodeColumn, tableName);

            //read rules, combobox etc.
            List<ValidationRule> warningValidateList = new List<ValidationRule>(); //list of validation rules for a column
            List<ValidationRule> infoValidateList = new List<ValidationRule>(); //list of validation rules for a column
            List<ValidationRule> hintValidateList = new List<ValidationRule>(); //list of validation rules for a column

            foreach (XmlNode childNode in nodeColumn) //for each child node
            {
                if (childNode.Name == "ValidationRule") //it is validation rule
                {
                    ValidationRule rule = ReadNodeColumnRule(nodeColumn, tableName, childNode);

                    if (rule != null)
                        validateList.Add(rule);
                }
                else if (childNode.Name == "ComboBox") //combobox selection
                {
                    ReadNodeColumnComboBox(columnInfo, childNode);
                }
                else if (childNode.Name == "WarningRule")
                {
                    ValidationRule rule = ReadNodeColumnRule(nodeColumn, tableName, childNode);

                    if (rule != null)
                        warningValidateList.Add(rule);
                }
                else if (childNode.Name == "InfoRule")
                {
                    ValidationRule rule = ReadNodeColumnRule(nodeColumn, tableName, childNode);

                    if (rule != null)
                        infoValidateList.Add(rule);
                }
                else if (childNode.Name == "HintRule")
                {
                    ValidationRule rule = ReadNodeColumnRule(nodeColumn, tableName, childNode);

                    if (rule != null)
                        hintValidateList.Add(rule);
                }
            }

            columnInfos.Rows.Add(columnInfo);

            validationRules.Add(columnInfo["name"].ToString(), validateList);
            warningRules.Add(columnInfo["name"].ToString(), warningValidateList);
            infoRules.Add(columnInfo["name"].ToString(), infoValidateList);
            hintRules.Add(columnInfo["name"].ToString(), hintValidateList);
        }

        protected void ReadNodeColumnComboBox(DataRow columnInfo, XmlNode xmlNode)
        {
            //read all possible values for combobox, check IsValid for column if you dont add all values
            foreach (XmlNode childNode in xmlNode)
            {
                columnInfo[childNode.Name] = childNode.InnerText; //put a value to columnInfo                                        
            }
        }

        protected ValidationRule ReadNodeColumnRule(XmlNode nodeColumn, string tableName, XmlNode xmlNode)
        {
            Type type = TypeResolver.FindType(xmlNode.Attributes["name"].Value); //find type

            if (type == null)
            {
                Log.ErrorFormat("Failed creating rule {0} for field {1} in table {2}", xmlNode.Attributes["name"].Value, nodeColumn.Attributes["name"].Value, tableName);
                return null;
            }

            object ruleObj = Activator.CreateInstance(type); //create type

            //create XmlNode reader for reading rule
            XmlNodeReader ruleReader = new XmlNodeReader(xmlNode);
            ruleReader.Read();

            ((IXmlSerializable)ruleObj).ReadXml(ruleReader);

            return ruleObj as ValidationRule;
        }

        protected void ReadNodeColumnConverter(XmlNode nodeColumn, string tableName)
        {
            if (nodeColumn.Attributes["converter"] != null)
            {
                //add column value converter
                Type type = TypeResolver.FindType(nodeColumn.Attributes["converter"].Value);

                if (type != null)
                {
                    object obj = Activator.CreateInstance(type);
                    converters.Add(DataSetHelper.GetColumnName(tableName, nodeColumn.Attributes["name"].Value), (IValueConverter)obj);
                }
                else
                    Log.ErrorFormat("Failed creating converter {0} for field {1} in table {2}", nodeColumn.Attributes["converter"].Value, nodeColumn.Attributes["name"].Value, tableName);

            }
        }

        protected void ReadNodeColumnAutoInc(XmlNode nodeColumn, DataColumn newColumn)
        {
            if (nodeColumn.Attributes["autoInc"] != null)
            {
                newColumn.AutoIncrement = Boolean.Parse(nodeColumn.Attributes["autoInc"].Value);

                long seed = 1;
                if (nodeColumn.Attributes["seed"] != null)
                {
                    long.TryParse(nodeColumn.Attributes["seed"].Value, out seed);
                }
                newColumn.AutoIncrementSeed = seed;
            }
        }

        protected DataColumn ReadNodeNewColumn(XmlNode nodeColumn, string tableName)
        {
            DataColumn newColumn = new DataColumn();

            Type type = TypeResolver.FindType(nodeColumn.Attributes["type"].Value);

            if (type != null)
                newColumn.DataType = type;
            else
                Log.ErrorFormat("Failed setting type {0} for field {1} in table {2}", nodeColumn.Attributes["type"].Value, nodeColumn.Attributes["name"].Value, tableName);

            newColumn.ColumnName = DataSetHelper.GetColumnName(tableName, nodeColumn.Attributes["name"].Value);

            return newColumn;
        }

        protected void ReadNodeColumnForeignKey(string tableName, DataSet ds, DataRow columnInfo, DataRow tabInfoRow)
        {
            if (!String.IsNullOrEmpty(columnInfo["foreignKey"].ToString()) && !String.IsNullOrEmpty(columnInfo["foreignTable"].ToString()))
            {
                tabInfoRow["foreignTable"] = columnInfo["foreignTable"];
                DataSetHelper.SetConstraints(ds, columnInfo["foreignTable"].ToString(), tableName,
                    DataSetHelper.GetColumnName(columnInfo["foreignTable"].ToString(), columnInfo["foreignKey"].ToString()),
                    columnInfo["name"].ToString());
            }
        }

        protected DataRow ReadNodeColumnInfo(XmlNode xmlNode, string tableName, DataTable columnInfos, List<ValidationRule> validateList)
        {
            DataRow columnInfo = columnInfos.NewRow();
            foreach (DataColumn dc in columnInfos.Columns)
            {
                if (xmlNode.Attributes[dc.ColumnName] != null)
                {
                    if (dc.ColumnName == "dependsOn" || dc.ColumnName == "name")
                    {
                        columnInfo[dc.ColumnName]
                            = DataSetHelper.GetColumnName(tableName, xmlNode.Attributes[dc.ColumnName].Value);
                    }
                    else if (dc.ColumnName == "length")
                    {
                        columnInfo["length"] = xmlNode.Attributes["length"].Value;
                        LengthValidation lengthValidation = new LengthValidation();
                        XmlNodeReader reader = new XmlNodeReader(xmlNode);
                        reader.Read();
                        lengthValidation.ReadXml(reader);
                        validateList.Add(lengthValidation);
                    }
                    else
                    {
                        columnInfo[dc.ColumnName] = xmlNode.Attributes[dc.ColumnName].Value;
                    }
                }
            }
            return columnInfo;
        }

        protected void ReadNodeColumnDefaultValue(XmlNode xmlNode, DataColumn newColumn)
        {
            if (xmlNode.Attributes["defaultValue"] == null)
                return;

            object defaultValue = xmlNode.Attributes["defaultValue"].Value;

            if (newColumn.DataType.Equals(typeof(DateTime)) && DEFAULTVALUE_REGEX.Match(xmlNode.Attributes["defaultValue"].Value).Success)
            {
                int value = 0;
                Int32.TryParse(defaultValue.ToString(), out value);
                defaultValue = DateTime.Now.AddDays(value);
            }

            newColumn.DefaultValue = defaultValue;
        }
        #endregion Xml
        #endregion Deserialize
        #region Instatiation and Resolving

        public static bool IsValidPOSClientType(Type type)
        {
            bool result = type != null && type.IsClass && !type.IsAbstract && typeof(POSClient).IsAssignableFrom(type);

            if (result && ModulesContext.IsLiteVersion)
            {
                object[] attr = type.GetCustomAttributes(typeof(AvailableInLiteAttribute), true);
                if (attr.Length == 0 || !((AvailableInLiteAttribute)attr[0]).Available)
                    result = false;
            }

            return result;
        }

        public static POSClient CreatePOSClient(Type clientType, bool deserialize)
        {
            if (clientType == null)
                throw new ArgumentNullException("clientType");

            try
            {
                POSClient client = null;

                if (IsValidPOSClientType(clientType))
                {                    
                    client = Activator.CreateInstance(clientType) as POSClient;

                    if (client != null && deserialize)
                        client.DeserializeXml();
                }

                return client;
            }
            catch(Exception ex)
            {
                Log.Error(ex);
                return null;
            }
        }
        #endregion
        #region Export/Import
        /// <summary>
        /// Convert values of a row to print data.
        /// </summary>
        /// <param name="row">Row to export.</param>
        /// <param name="dataTable">Table containing the row.</param>
        /// <param name="source">Dataset with all data.</param>
        /// <returns>Converted values.</returns>
        public virtual object[] GetExportValues(DataRow row, DataTable dataTable, DataSet source)
        {
            return row.ItemArray;
        }

        /// <summary>
        /// Convert values back to row values.
        /// </summary>
        /// <param name="values">Array of imported values.</param>
        /// <param name="dataTable">Table containing the row.</param>
        /// <param name="original">Dataset with all data.</param>
        /// <returns>Converted values.</returns>
        public virtual string[] GetImportValues(string[] values, DataTable dataTable, DataSet original)
        {
            return values;
        }

        /// <summary>
        /// Converts to pdf tables.
        /// </summary>
        /// <param name="dataTable">Selected rows.</param>
        /// <param name="source">Dataset with all data.</param>
        /// <returns>Converted pdf tables.</returns>
        public virtual IEnumerable<PdfDataSource> ConvertToPdfTables(KeyValuePair<string, List<DataRow>> dataTable, DataSet source)
        {
            if (dataTable.Key.Equals("PLUCodes", StringComparison.OrdinalIgnoreCase))
                return ConvertPLUToPdf(dataTable, source);

            return ConvertToPdf(dataTable, source);
        }

        /// <summary>
        /// Convert selection in PLUCodes DataTable to PdfDataSource.
        /// </summary>
        /// <param name="selectedRows">Selected rows.</param>
        /// <param name="source">Dataset with all data.</param>
        /// <returns>Converted pdf tables.</returns>
        protected virtual IEnumerable<PdfDataSource> ConvertPLUToPdf(KeyValuePair<string, List<DataRow>> selectedRows, DataSet source)
        {
            DataTable dataTable = source.Tables[selectedRows.Key];
            ColumnDefinition[] columnDefinitions = GetColumnDefinitions(dataTable).Where(col => dataTable.Columns.Contains(col.ColumnName)).ToArray();
            var pluData = new DataSet();
            
            var pluTable = pluData.Tables.Add("Kody PLU");
            foreach (var col in columnDefinitions)
                pluTable.Columns.Add(col.ColumnName);

            foreach (var row in selectedRows.Value)
                AddPLURow(pluTable, row, columnDefinitions);

            return new PdfDataSource[] { 
                new PdfDataSource
                {
                    DataTable = pluTable,
                    Caption = "Kody PLU",
                    ColumnsProperties = columnDefinitions.Select(column => column.Property).ToArray()
                }
            };
        }

        /// <summary>
        /// Gets descriptions for converption to pdf for plus code datatbale.
        /// </summary>
        /// <param name="dataTable">Original table.</param>
        /// <returns>Descriptions for pdf export.</returns>
        protected virtual ColumnDefinition[] GetColumnDefinitions(DataTable dataTable)
        {
            return new ColumnDefinition[] {
                new ColumnDefinition {
                    Name = "id_unique",
                    ColumnName = GetColumnName(dataTable, "id_unique"),
                    Property =  new ColumnProperty
                    {
                        Alignment = HorizontalAlignment.Right,
                        Header = "Numer",
                        Width = 7
                    }
                }, 
                new ColumnDefinition {
                    Name = "name",
                    ColumnName = GetColumnName(dataTable, "name"),
                    Property =  new ColumnProperty
                    {
                        Alignment = HorizontalAlignment.Left,
                        Header = "Nazwa",
                        Width = 50
                    }
                },
                new ColumnDefinition {
                    Name = "ptu",
                    ColumnName = GetColumnName(dataTable, "ptu"),
                    Property =  new ColumnProperty
                    {
                        Alignment = HorizontalAlignment.Center,
                        Header = "VAT",
                        Width = 5
                    }
                }, 
                new ColumnDefinition {
                    Name = "groupNR",
                    ColumnName = GetColumnName(dataTable, "groupNR"),
                    Property =  new ColumnProperty
                    {
                        Alignment = HorizontalAlignment.Right,
                        Header = "Grupa",
                        Width = 6
                    }
                }, 
                new ColumnDefinition {
                    Name = "price",
                    ColumnName = GetColumnName(dataTable, "price"),
                    Property =  new ColumnProperty
                    {
                        Alignment = HorizontalAlignment.Right,
                        Header = "Cena",
                        Width = 10
                    }}
            };
        }

        private static string GetColumnName(DataTable dataTable, string columnName)
        {
            return DataSetHelper.GetColumnName(dataTable.TableName, columnName);
        }

        /// <summary>
        /// Add a row for printing.
        /// </summary>
        /// <param name="pluTable">PLU DataTable.</param>
        /// <param name="row">Row to add.</param>
        /// <param name="columnDefinitions">Definitions of printed columns.</param>
        protected virtual void AddPLURow(DataTable pluTable, DataRow row, ColumnDefinition[] columnDefinitions)
        {
            var values = columnDefinitions.Select(column =>
            {
                switch (column.Name)
                {
                    case "ptu":
                        return ConvertPTU(row[column.ColumnName]);
                    case "price":
                        return ConvertPrice(row[column.ColumnName]);

                    default:
                        return row[column.ColumnName];
                }
            }).ToArray();
            
            pluTable.Rows.Add(values);
        }

        /// <summary>
        /// Convert ptu for print.
        /// </summary>
        /// <param name="value">PTU value.</param>
        /// <returns>Converted value.</returns>
        protected virtual object ConvertPTU(object value)
        {
            if (value != null && value != DBNull.Value)
                return (char)('A' + (int)value);

            return string.Empty;
        }

        /// <summary>
        /// Convert price for print.
        /// </summary>
        /// <param name="value">Price.</param>
        /// <returns>Converted value.</returns>
        protected virtual string ConvertPrice(object value)
        {
            if (value == null)
                value = 0;

            return string.Format("{0:C}", value);
        }

        /// <summary>
        /// Converts to pdf.
        /// </summary>
        /// <param name="selectedRows">Selected rows.</param>
        /// <param name="source">Dataset with all data.</param>
        /// <returns>Converted pdf tables.</returns>
        protected virtual IEnumerable<PdfDataSource> ConvertToPdf(KeyValuePair<string, List<DataRow>> selectedRows, DataSet source)
        {
            DataTable dataTable = source.Tables[selectedRows.Key];
            ColumnProperty[] columnProperties = DataSetHelper.GetColumnHeaders(source, dataTable.TableName, dataTable.Columns.Cast<DataColumn>().Select(column => column.ColumnName).ToArray())
                .Select(header => new ColumnProperty { Header = header, Alignment = HorizontalAlignment.Left }).ToArray();
            string caption = DataSetHelper.GetTableInfo<string>(dataSet, dataTable.TableName, "Button", string.Empty);

            return new PdfDataSource[] { new PdfDataSource { DataTable = dataTable, Caption = caption, ColumnsProperties = columnProperties } };
        }
        #endregion
        /// <summary>
        /// Get column headers for printing.
        /// </summary>
        /// <param name="dataTable">Original table.</param>
        /// <param name="source">Dataset with all data.</param>
        /// <returns>Headers.</returns>
        public virtual string[] GetColumnHeaders(DataTable dataTable, DataSet source)
        {
            return DataSetHelper.GetColumnHeaders(source, dataTable.TableName, dataTable.Columns.Cast<DataColumn>().Select(column => column.ColumnName).ToArray());
        }

        /// <summary>
        /// Defines how a single column should be converted from client DataTable to PDF.
        /// </summary>
        public class ColumnDefinition
        {
            public string Name { get; set; }
            public string ColumnName { get; set; }
            public ColumnProperty Property { get; set; }
        }
    }
}
