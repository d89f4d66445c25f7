/*
 * Connects to ODBC system data sources and runs rule sets against them. Connect lists the DSNs
 * through odbc32 and opens an OdbcConnection for the chosen one. GetObjectTypes and GetIndexFields
 * read that connection's table and column schema. AddObject walks each rule and hands it to folder
 * creation, file copying, a parameterized insert, select or script, or the Bob50 routines.
 * SetParameter clears Connected and Logged when connection settings change, so the next Connect
 * rebuilds state. The Bob50 routines serialize runs through a lock file and write several .ADT
 * tables in turn, recording DELETE statements so that inserted rows can be removed if a later step
 * fails.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.IO;
using DrareNo.Base;
using System.Text;
using System.Linq;


namespace DrareNo.ODBC
{
    partial class Wrapper : DrareNo.Base.Wrapper
    {
        /// <summary>
        /// Direction values for SQLDataSources. The first call uses SQL_FETCH_FIRST_SYSTEM, so the
        /// listing begins with system data sources, and each later call uses SQL_FETCH_NEXT to
        /// continue from there.
        /// </summary>
        const ushort SQL_FETCH_NEXT = 1;
        const ushort SQL_FETCH_FIRST_SYSTEM = 32;

        /// <summary>
        /// Connection settings written by SetParameter. Init appends _username and _password to the
        /// DSN string. _database must equal one Database.Id in _databases, such as "Dsn=Sales".
        /// _server seeds the current node in AddObject.
        /// </summary>
        string _server = null;
        string _username = null;
        string _password = null;
        string _database = null;
        /// <summary>
        /// Filled by SetDatabases and replaced with an empty list by Reset. It is created only in
        /// Reset, so Reset must have run before SetDatabases appends to it.
        /// </summary>
        List<Database> _databases;
        /// <summary>
        /// Opened by Init and closed by Reset; every row, select, script and Bob50 command runs on
        /// this connection.
        /// </summary>
        OdbcConnection _cnn;
        /// <summary>
        /// Default folder holding the Bob50 .ADT tables, used when a rule has no BOB50_PATH field.
        /// Table file names are appended to it directly, so any replacement must end with a path
        /// separator, as this one does.
        /// </summary>
        string Bob50 = @"C:\b50adsdemo\data\IF\";
        /// <summary>
        /// Lock file path: LockBob50 waits for it to disappear before creating it, and UnlockBob50
        /// deletes it.
        /// </summary>
        string _lockBob = @"c:\bob50.lck";

        public Wrapper(Base.ConfigBase config) :base(config)
        {
        }

        /// <summary>
        /// The base class gets the first chance at every label; only labels it rejects are handled
        /// here. Label matching ignores case, and so does the change test. Setting server "Srv1"
        /// and then "SRV1" keeps the connection, while any other value or null clears Connected and
        /// Logged. A changed database clears only Logged, because the DSN list does not depend on
        /// it. Unknown labels return false.
        /// </summary>
        public override bool SetParameter(string label,string value)
        {
            Logger.TraceVerbose($"ODBC.Wrapper.SetParameter:: \"{label}\"");
            if (base.SetParameter(label, value))
                return true;

            if (label.Equals("server", StringComparison.InvariantCultureIgnoreCase))
            {
                if (value == null || !value.Equals(_server, StringComparison.InvariantCultureIgnoreCase))
                    Connected = Logged = false;
                _server = value;
                return true;
            }
            if (label.Equals("username", StringComparison.InvariantCultureIgnoreCase))
            {
                if (value == null || !value.Equals(_username, StringComparison.InvariantCultureIgnoreCase))
                    Connected = Logged = false;
                _username = value;
                return true;
            }
            if (label.Equals("password", StringComparison.InvariantCultureIgnoreCase))
            {
                if (value == null || !value.Equals(_password, StringComparison.InvariantCultureIgnoreCase))
                    Connected = Logged = false;
                _password = value;
                return true;
            }
            if (label.Equals("database", StringComparison.InvariantCultureIgnoreCase))
            {
                if (value == null || !value.Equals(_database, StringComparison.InvariantCultureIgnoreCase))
                    Logged = false;
                _database = value;
                return true;
            }
            return false;
        }

        public override string GetParameter(string label)
        {
            Logger.TraceVerbose($"ODBC.Wrapper.GetParameter:: \"{label}\"");
            string result = "";

            if (string.IsNullOrEmpty(label))
                return result;

            label = label.ToLower();

            // Returns, per object type, the overwrite modes as a semicolon list: "0;1;2" for
            // folders, "0;1;2;6" for files.
            if (label.StartsWith("overwrite."))
            {
                // Skips the 10 characters of "overwrite.". Because the label was lowered above,
                // "Overwrite.FS:File" yields key "fs:file". Any other key, and any label without
                // the prefix, returns the empty string.
                var key = label.Substring(10);

                if (string.IsNullOrEmpty(key))
                    return result;

                if (key.ToLower().Equals("fs:folder"))
                    return new StringBuilder().Append("0;").Append("1;").Append("2").ToString();

                if (key.ToLower().Equals("fs:file"))
                    return new StringBuilder().Append("0;").Append("1;").Append("2;").Append("6").ToString();
            }

            return result;
        }

        /// <summary>
        /// When not yet connected, state is torn down with Disconnect, the DSN list is rebuilt, and
        /// Connected becomes true once SetDatabases returns. With a database set, Init opens the
        /// connection, and its result becomes both Logged and the return value. Init reports
        /// problems by throwing, so a bad database name surfaces as an exception rather than as
        /// false. Without a database, only the DSN list is available.
        /// </summary>
        public override bool Connect()
        {
            Logger.TraceVerbose($"ODBC.Wrapper.Connect::");
            if (!Connected)
            {
                Disconnect();
                Connected = SetDatabases();
            }

            if (Connected && !string.IsNullOrEmpty(_database))
                return Logged = Init();

            return Connected;
        }

        /// <summary>
        /// Lists data sources through the native ODBC API into _databases. Each entry gets Id
        /// "Dsn=" plus the name, ready to start a connection string, and Name set to the bare name.
        /// desc receives the driver description and is not stored. The loop continues while the
        /// call returns 0 and stops on any other code, including the end-of-list code. A return of
        /// -1 from SQLAllocEnv raises INTERNAL_ERROR.
        /// </summary>
        private bool SetDatabases()
        {
            IntPtr envHandle = IntPtr.Zero;

            if (OdbcWrapper.SQLAllocEnv(ref envHandle) == -1)
            {
                throw new ICException(ErrorCode.INTERNAL_ERROR, "Internal error", "SQLAllocEnv fail");
            }

            StringBuilder svr = new StringBuilder(1024);
            StringBuilder desc = new StringBuilder(1024);
            short svrLen = 0;
            short descLen = 0;

            int retVal = OdbcWrapper.SQLDataSources(envHandle, SQL_FETCH_FIRST_SYSTEM, svr, (short)svr.Capacity, ref svrLen, desc, (short)desc.Capacity, ref descLen);
            while (retVal == 0)
            {
                // Each call overwrites svr, so its text is turned into strings here, before the
                // next fetch.
                var database = new Database
                {
                    Id = $"Dsn={svr}",
                    Name = svr.ToString()
                };
                this._databases.Add(database);
                retVal = OdbcWrapper.SQLDataSources(envHandle, SQL_FETCH_NEXT, svr, (short)svr.Capacity, ref svrLen, desc, (short)desc.Capacity, ref descLen);
            }

            return true;
        }

        /// <summary>
        /// Looks up _database by an exact, case-sensitive match on Database.Id, so the value must
        /// be a full id like "Dsn=Sales" rather than the bare name. Find yields default(Database)
        /// when nothing matches, and that is the value the check below compares against.
        /// Credentials are appended only when non-empty, e.g. "Dsn=Sales;Uid=u;Pwd=p". Open throws
        /// on failure, so true is the only value returned.
        /// </summary>
        private bool Init()
        {
            var db = _databases.Find(d => d.Id.Equals(_database));
            if (db.Equals(default(Database)))
                throw new ICException(ErrorCode.WRONG_PARAMETER, "Invalid database", $"Invalid database {_database}");

            var connectionString = db.Id;

            if (!string.IsNullOrEmpty(_username))
                connectionString += $";Uid={_username}";

            if (!string.IsNullOrEmpty(_password))
                connectionString += $";Pwd={_password}";

            _cnn = new OdbcConnection(connectionString);
            Config.Debug($"Opening connection to: {db.Id}", null);
            _cnn.Open();

            return true;
        }

        /// <summary>
        /// Starts a fresh, empty DSN list and closes any open connection. The null-conditional call
        /// lets this run before Init has ever created _cnn.
        /// </summary>
        protected override void Reset()
        {
            _databases = new List<Database>();
            _cnn?.Close();
        }

        /// <summary>
        /// When connected, returns the _databases list itself rather than a new list, so callers
        /// share it with this wrapper; otherwise returns a new empty list.
        /// </summary>
        public override List<Database> GetDatabases()
        {
            Logger.TraceVerbose($"ODBC.Wrapper.GetDatabases::");
            if (IsConnected())
                return _databases;

            return new List<Database>();
        }

        /// <summary>
        /// Builds the list of targets a rule can name. The two file-system types always come first,
        /// followed by one entry per row of the ODBC Tables schema, with the TABLE_NAME value used
        /// as Id, Name and Model alike. If Prepare fails, the result is empty rather than holding
        /// only the file-system types.
        /// </summary>
        public override List<ObjectType> GetObjectTypes(string id)
        {
            Logger.TraceVerbose($"ODBC.Wrapper.GetObjectTypes::\"{id}\"");
            List<ObjectType> result = new List<ObjectType>();

            if (!Prepare())
                return result;

            result = new List<ObjectType>
            {
                new ObjectType { Id = "fs:folder", Name = "folder" },
                new ObjectType { Id = "fs:file", Name = "file" }
            };

            var dt =_cnn.GetSchema(OdbcMetaDataCollectionNames.Tables);

            // Every column of each row is scanned to pick out TABLE_NAME, so one entry is added
            // per table row.
            foreach (DataRow row in dt.Rows)
                foreach (DataColumn col in dt.Columns)
                    if (col.ColumnName.Equals("TABLE_NAME"))
                        result.Add(new ObjectType { Id = row[col].ToString(), Name = row[col].ToString(), Model = row[col].ToString() });

            return result;
        }

        /// <summary>
        /// Returns the columns of table id in the order the driver reports them, with COLUMN_NAME
        /// as Id and Name and TYPE_NAME as Type. CreateRow and SelectRow rely on this order to
        /// place rule fields. The restriction array fills only the third slot, the table name, and
        /// leaves catalog and schema open.
        /// </summary>
        public override List<IndexField> GetIndexFields(string id)
        {
            Logger.TraceVerbose($"ODBC.Wrapper.GetIndexFields::\"{id}\"");
            List<IndexField> result = new List<IndexField>();

            if (!Prepare())
                return result;

            var dt = _cnn.GetSchema(OdbcMetaDataCollectionNames.Columns, new string[] { null, null, id });
            foreach (DataRow row in dt.Rows)
            {
                var ixField = new IndexField();
                foreach (DataColumn col in dt.Columns)
                {
                    if (col.ColumnName.Equals("COLUMN_NAME"))
                    {
                        ixField.Id = row[col].ToString();
                        ixField.Name = row[col].ToString();
                    }
                    if (col.ColumnName.Equals("TYPE_NAME"))
                        ixField.Type = row[col].ToString();
                }
                result.Add(ixField);
            }

            return result;
        }

        /// <summary>
        /// Runs every rule of the set in order against one incoming object, whose values are in
        /// fields and whose files are in files. Each rule goes to the first matching branch:
        /// ObjectType fs:folder or fs:file, then ObjectClass select or script, then the Bob50
        /// routines, and otherwise a plain INSERT into the table named by ObjectType. A helper
        /// returning false becomes an INTERNAL_ERROR exception, which stops the remaining rules;
        /// rules that already ran are not undone.
        /// </summary>
        public override bool AddObject<T>(T ruleSetBase, Evaluator evaluator, Dictionary<string, string> fields, IEnumerable<string> files)
        {
            Logger.TraceVerbose($"ODBC.Wrapper.AddObject::");

            // The files are materialized once, because several rules may each enumerate them.
            IList<string> lstFiles = files as IList<string> ?? files.ToList();

            var ruleSet = ruleSetBase as Config.RuleSet;
            if(ruleSet == null)
                throw new ICException(ErrorCode.INTERNAL_ERROR, "Internal error", "Provided ruleset is incompatible");

            // The current node starts at the server value for each object and is then replaced by
            // each rule Path and each created folder. Later file and folder rules build on the
            // last node set.
            ruleSet.Context.CurrentNode = _server;
            
            foreach (RuleBase ruleBase in ruleSet.Rules)
            {
                // This is a direct cast, so a rule that is not a Config.Rule throws
                // InvalidCastException here. A non-empty Path replaces the current node with the
                // raw, unevaluated text; CreateFolder and CreateObject evaluate Path themselves.
                var rule = (Config.Rule)ruleBase; 
                if (!string.IsNullOrEmpty(rule.Path))
                    ruleSet.Context.CurrentNode = rule.Path;

                if (rule.ObjectType.Equals("fs:folder"))
                {
                    if (!CreateFolder(ruleSet, rule, evaluator, fields))
                        throw new ICException(ErrorCode.INTERNAL_ERROR, "Internal error", "Create folder failed");
                    continue;
                }

                if (rule.ObjectType.Equals("fs:file"))
                {
                    if (!CreateObject(ruleSet, rule, evaluator, fields, lstFiles))
                        throw new ICException(ErrorCode.INTERNAL_ERROR, "Internal error", "Create file failed");
                    continue;
                }

                if (rule.ObjectClass.Equals("select") || rule.ObjectClass.Equals("odbc:select"))
                {
                    if (!SelectRow(rule, evaluator, fields))
                        throw new ICException(ErrorCode.INTERNAL_ERROR, "Internal error", "Select row failed");
                    continue;
                }

                if (rule.ObjectClass.Equals("script") || rule.ObjectClass.Equals("odbc:script"))
                {
                    if (!UpdateRow(rule, evaluator, fields, lstFiles))
                        throw new ICException(ErrorCode.INTERNAL_ERROR, "Internal error", "Update row failed");
                    continue;
                }

                // The inner update test can only succeed when the ObjectClass test matched,
                // because an ObjectType equal to "bob50" cannot also equal "bob50:update". Any
                // other ObjectType on this branch goes to InsertBob50.
                if (rule.ObjectType.Equals("bob50")|| rule.ObjectClass.Equals("sage:bob50"))
                {
                    if (rule.ObjectType.Equals("bob50:update"))
                    {
                        if (!UpdateBob50(rule, evaluator, fields))
                            throw new ICException(ErrorCode.INTERNAL_ERROR, "Internal error", "Update bob50 failed");
                        continue;
                    }

                    if (!InsertBob50(rule, evaluator, fields))
                        throw new ICException(ErrorCode.INTERNAL_ERROR, "Internal error", "Insert bob50 failed");

                    continue;
                }

                Config.Debug("AddObject::insert row", null);

                // Fallback: a rule that matches none of the branches above inserts one row into
                // the table named by its ObjectType.
                if (!CreateRow(rule, evaluator, fields, lstFiles))
                    throw new ICException(ErrorCode.INTERNAL_ERROR, "Internal error", "Insertr row failed");
            }
            return true;
        }

        /// <summary>
        /// Creates one folder and makes it the current node, so later fs:file rules without a Path
        /// copy into it and later fs:folder rules nest under it. The name template defaults to the
        /// literal "name" when rule.Name is empty and is passed through evaluator.Evaluate with
        /// fields. The parent is the evaluated Path if set, otherwise the current node; e.g. node
        /// "out" and name "Invoices" give "out\Invoices". An existing folder is reused without
        /// error.
        /// </summary>
        private bool CreateFolder(Config.RuleSet ruleSet, Config.Rule rule, Evaluator evaluator, Dictionary<string, string> fields)
        {
            var folderName = rule.Name.Length > 0 ? rule.Name : $"name";
            folderName = evaluator.Evaluate(folderName, fields);

            var node = ruleSet.Context.CurrentNode;
            if (!string.IsNullOrEmpty(rule.Path))
                node = evaluator.Evaluate(rule.Path, fields);

            var path = Path.Combine(node, folderName);

            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
            ruleSet.Context.CurrentNode = path;
            return true;
        }
        /// <summary>
        /// Copies every input file into the target folder, overwriting any file of the same name.
        /// Before each name is evaluated, the evaluator variables filename, filepath and extension
        /// are set from that file, so a rule name can refer to them; for "in\a.pdf", filename is
        /// "a.pdf" and filepath is its full path. A name template with no per-file part sends every
        /// file to one target, each copy replacing the last. The variables stay set to the last
        /// file afterwards.
        /// </summary>
        private bool CreateObject(Config.RuleSet ruleSet, Config.Rule rule, Evaluator evaluator, Dictionary<string, string> fields, IEnumerable<string> files)
        {
            foreach (string file in files)
            {
                var filename = rule.Name.Length > 0 ? rule.Name : $"name";
                evaluator.Variables["filename"] = Path.GetFileName(file);
                evaluator.Variables["filepath"] = Path.GetFullPath(file);
                evaluator.Variables["extension"] = GetFileExtension(file);
                filename = evaluator.Evaluate(filename, fields);
                var node = ruleSet.Context.CurrentNode;
                if (!string.IsNullOrEmpty(rule.Path))
                    node = evaluator.Evaluate(rule.Path, fields);

                File.Copy(file, Path.Combine(node, filename), true);
            }

            return true;
        }

        /// <summary>
        /// Inserts one row using ODBC positional parameters, so the parameters list must match the
        /// ? markers one for one, in order. Without Command, class "raw" takes columns in
        /// rule-field order, and any other class takes them in the table's column order from
        /// GetIndexFields. With Command, the text is used as is and fields only supply values, in
        /// their own order. A field whose Value is "file" takes the first input file's content
        /// instead, or null when there are no files.
        /// </summary>
        private bool CreateRow(Config.Rule rule, Evaluator evaluator, Dictionary<string, string> fields, IEnumerable<string> files)
        {
            var labels = "";
            var values = "";
            // Turned into an array once, because the "file" branches may read the first entry for
            // several fields.
            var lstFiles = files as string[] ?? files.ToArray();
            var parameters = new List<object>();

            var command = rule.Command;
            if (string.IsNullOrEmpty(command))
            {
                if (rule.ObjectClass.Equals("raw"))
                {
                    // Example: fields A="x" and B="file" give "INSERT INTO T (A,B) VALUES (?,?)",
                    // bound to the evaluated "x" and the first file's content.
                    foreach (var field in rule.Fields)
                    {
                        if (!string.IsNullOrEmpty(labels))
                            labels = $"{labels},";
                        labels = $"{labels}{field.Label}";

                        object parameter = null;
                        if (field.Value != "file")
                            parameter = evaluator.Evaluate(field.Value, fields);
                        else
                        {
                            foreach (var file in lstFiles)
                            {
                                parameter = Tools.ReadContentFromFile(file);
                                break;
                            }
                        }
                        parameters.Add(parameter);

                        if (!string.IsNullOrEmpty(values))
                            values = $"{values},";
                        values = $"{values}?";
                    }
                }
                else
                {
                    // The outer loop runs over table columns and the inner one over fields, so
                    // column order decides placement. Only fields whose Label equals a column name
                    // exactly are used, and two fields with the same label are both added.
                    var indexes = GetIndexFields(rule.ObjectType);
                    foreach (var index in indexes)
                    {
                        foreach (var field in rule.Fields)
                        {
                            if (!field.Label.Equals(index.Id))
                                continue;

                            if (!string.IsNullOrEmpty(labels))
                                labels = $"{labels},";
                            labels = $"{labels}{field.Label}";

                            object parameter = null;
                            if (field.Value != "file")
                                parameter = evaluator.Evaluate(field.Value, fields);
                            else
                            {
                                foreach (var file in lstFiles)
                                {
                                    // This branch passes the raw bytes of the first file, while
                                    // the raw and Command branches use Tools.ReadContentFromFile.
                                    // The break leaves after that first file, and the using blocks
                                    // dispose the reader and stream on the way out.
                                    using (var fs = new FileStream(file, FileMode.Open, FileAccess.Read))
                                    {
                                        using (var br = new BinaryReader(fs))
                                        {
                                            parameter = br.ReadBytes((int)fs.Length);
                                            break;
                                        }
                                    }
                                }
                            }
                            parameters.Add(parameter);

                            if (!string.IsNullOrEmpty(values))
                                values = $"{values},";
                            values = $"{values}?";
                        }
                    }
                }

                command = $"INSERT INTO {rule.ObjectType} ({labels}) VALUES ({values})";

                Config.Debug($"createRow:sql: {command}", null);
            }
            else
            {
                foreach (var field in rule.Fields)
                {
                    object parameter = null;
                    if (field.Value != "file")
                        parameter = evaluator.Evaluate(field.Value, fields);
                    else
                    {
                        foreach (var file in lstFiles)
                        {
                            parameter = Tools.ReadContentFromFile(file);
                            break;
                        }
                    }
                    parameters.Add(parameter);
                }
            }

            // The ODBC provider binds purely by position and ignores parameter names, which is why
            // every parameter is added under "?".
            var cmd = new OdbcCommand(command) { Connection = _cnn };
            foreach (var parameter in parameters)
            {
                Config.Debug($"createRow:parameter: {parameter}", null);
                cmd.Parameters.AddWithValue("?", parameter);
            }

            cmd.ExecuteNonQuery(); ;

            return true;
        }

        /// <summary>
        /// Checks whether any row matches and records only that, as text. With rule.Variable set,
        /// both fields[Variable] and fields[Variable + ".HasRows"] become "true" or "false", so
        /// later rules in the same AddObject pass can test them through the evaluator. Without
        /// Command, each field adds a Label=? test joined by AND; Id and Code give "SELECT * FROM T
        /// WHERE Id=? AND Code=?". With Command, fields supply values in order.
        /// </summary>
        private bool SelectRow(Config.Rule rule, Evaluator evaluator, Dictionary<string, string> fields)
        {
            var labels = "";
            var criteria = "";
            var parameters = new List<string>();

            var command = rule.Command;
            if (string.IsNullOrEmpty(command))
            {
                if (rule.ObjectClass.Equals("select") || rule.ObjectClass.Equals("odbc:select"))
                {
                    foreach (var field in rule.Fields)
                    {
                        if (!string.IsNullOrEmpty(labels))
                            labels = $"{labels},";
                        labels = $"{labels}{field.Label}";

                        var parameter = evaluator.Evaluate(field.Value, fields);
                        parameters.Add(parameter);

                        if (!string.IsNullOrEmpty(criteria))
                            criteria = $"{criteria} AND ";

                        criteria = $"{criteria}{field.Label}=?";
                    }
                }
                else
                {
                    // Same column-ordered matching as in CreateRow: only fields whose Label equals
                    // a column of ObjectType become criteria, in the table's column order.
                    var indexes = GetIndexFields(rule.ObjectType);
                    foreach (var index in indexes)
                    {
                        foreach (var field in rule.Fields)
                        {
                            if (!field.Label.Equals(index.Id))
                                continue;

                            if (!string.IsNullOrEmpty(labels))
                                labels = $"{labels},";
                            labels = $"{labels}{field.Label}";

                            var parameter = evaluator.Evaluate(field.Value, fields);
                            parameters.Add(parameter);

                            parameter = "?";

                            if (!string.IsNullOrEmpty(criteria))
                                criteria = $"{criteria} AND ";

                            criteria = $"{criteria}{field.Label}={parameter}";
                        }
                    }
                }

                command = $"SELECT * FROM {rule.ObjectType} WHERE {criteria}";
            }
            else
            {
                foreach (var field in rule.Fields)
                {
                    var parameter = evaluator.Evaluate(field.Value, fields);
                    parameters.Add(parameter);
                }
            }

            var cmd = new OdbcCommand(command) { Connection = _cnn };
            foreach (var parameter in parameters)
            {
                cmd.Parameters.AddWithValue("?", parameter);
            }

            var rdr = cmd.ExecuteReader();
            if (!string.IsNullOrEmpty(rule.Variable))
            { 
                fields[rule.Variable] =rdr.HasRows ? "true" : "false";
                fields[$"{rule.Variable}.HasRows"] = rdr.HasRows ? "true" : "false";
            }
            return true;
        }

        /// <summary>
        /// Runs rule.Command with each field's evaluated value bound in order. An empty Command
        /// returns false, and AddObject then raises "Update row failed". Only the first file sets
        /// filename, filepath and extension before the fields are evaluated; with no files, those
        /// variables keep whatever an earlier rule left.
        /// </summary>
        private bool UpdateRow(Config.Rule rule, Evaluator evaluator, Dictionary<string, string> fields, IEnumerable<string> files)
        {
            var parameters = new List<string>();
            var command = rule.Command;
            
            if (string.IsNullOrEmpty(command))
                return false;

            foreach (var file in files)
            {
                evaluator.Variables["filename"] = Path.GetFileName(file);
                evaluator.Variables["filepath"] = Path.GetFullPath(file);
                evaluator.Variables["extension"] = GetFileExtension(file);
                break;
            }

            foreach (var field in rule.Fields)
            {
                var parameter = evaluator.Evaluate(field.Value, fields);
                parameters.Add(parameter);
            }

            var cmd = new OdbcCommand(command) { Connection = _cnn };
            foreach (var parameter in parameters)
            {
                cmd.Parameters.AddWithValue("?", parameter);
            }

            cmd.ExecuteNonQuery(); ;

            return true;
        }

        /// <summary>
        /// Returns the first field whose Label equals key exactly, case included, or null when none
        /// does. The Bob50 routines use null to tell optional fields from missing required ones.
        /// </summary>
        private Field GetBob50Field(string key, Config.Rule rule)
        {
            foreach (var field in rule.Fields)
                if (field.Label.Equals(key))
                    return field;

            return null;
        }


        /// <summary>
        /// Keeps the column list, the ? list and the parameter list in step: each call adds one
        /// column, one marker and one evaluated value, so the INSERT built from labels and values
        /// binds correctly by position.
        /// </summary>
        private void AddBob50Field(string column, Field field, Evaluator evaluator, Dictionary<string, string> fields, ref string labels, ref string values, ref List<string> parameters)
        {
            if (!string.IsNullOrEmpty(labels))
                labels = $"{labels},";
            labels = $"{labels}{column}";

            if (!string.IsNullOrEmpty(values))
                values = $"{values},";
            values = $"{values}?";
            parameters.Add(evaluator.Evaluate(field.Value, fields));
        }

        /// <summary>
        /// Same as the overload above, but the evaluated value is formatted first. The AC_CHISTO
        /// amount uses "-{0}", so "125.50" is stored as "-125.50".
        /// </summary>
        private void AddBob50Field(string column, Field field, Evaluator evaluator, Dictionary<string, string> fields, ref string labels, ref string values, ref List<string> parameters, string format)
        {
            if (!string.IsNullOrEmpty(labels))
                labels = $"{labels},";
            labels += column;

            if (!string.IsNullOrEmpty(values))
                values = $"{values},";
            values = $"{values}?";
            parameters.Add(string.Format(format, evaluator.Evaluate(field.Value, fields)));
        }

        /// <summary>
        /// Runs the recorded DELETE statements in list order, which is the order of the inserts, so
        /// the AC_KHA01 row is removed before the AC_CHISTO row. The first failing statement throws
        /// with its SQL text in the message, and the remaining statements are not attempted.
        /// </summary>
        private void CleanupBob50(List<Bob50Sql> list)
        {
            string sql = "";
            foreach (var item in list)
            {
                try
                {
                    // sql is captured before execution, so the failure message names the statement
                    // that failed.
                    sql = string.IsNullOrEmpty(item.Sql) ? "" : item.Sql;

                    var cmd = new OdbcCommand(item.Sql) { Connection = _cnn };
                    foreach (var parameter in item.Parameters)
                    {
                        cmd.Parameters.AddWithValue("?", parameter);
                    }

                    cmd.ExecuteNonQuery(); ;
                }
                catch(Exception ex)
                {
                    throw new ICException(ErrorCode.INTERNAL_ERROR, "Internal error", $"Cleanup fail {sql}", ex);
                }
            }
        }

        /// <summary>
        /// Waits up to ten times, two seconds apart (about 20 seconds in all), for the shared lock
        /// file to disappear, then creates it. If it is still present after that, another run
        /// holds it and the lock fails.
        /// </summary>
        private void LockBob50()
        {
            for (int i = 0; i < 10; i++)
            {
                if (File.Exists(_lockBob))
                {
                    System.Threading.Thread.Sleep(2000);
                    continue;
                }

                // LockBob50 and UnlockBob50 test only whether this file exists, not the value
                // written into it.
                Ini.WriteValue(_lockBob, "DrareNo", "Lock", "1");
                return;
            }

            throw new ICException(ErrorCode.INTERNAL_ERROR, "Internal error", $"Lock failed: {_lockBob} is still present");
        }

        /// <summary>
        /// Deletes the lock file LockBob50 created. Every exit path of InsertBob50 and
        /// UpdateBob50 must reach this exactly once, or later runs wait out the full retry loop.
        /// </summary>
        private void UnlockBob50()
        {
            try
            {
                File.Delete(_lockBob);
            }
            catch(Exception ex)
            {
                throw new ICException(ErrorCode.INTERNAL_ERROR, "Internal error", "Unlock failed", ex);
            }
        }

        /// <summary>
        /// Registers one document across the Bob50 tables while holding the lock file. It reads
        /// DBNODOCN_1 and DBDOCCOUNT from AC_DBK and DHNBRDOC from AC_DBKHIS, then inserts a row
        /// into AC_KHA01 and a row into AC_CHISTO. Finally it writes the advanced counters back to
        /// AC_DBK and updates or creates the AC_DBKHIS row. After each insert, a matching DELETE is
        /// added to checkpoint, so CleanupBob50 can remove it if the AC_CHISTO insert or the AC_DBK
        /// update fails.
        /// </summary>
        private bool InsertBob50(Config.Rule rule, Evaluator evaluator, Dictionary<string, string> fields)
        {
            var bob50Path = Bob50;
            string sql; string sqlPath;
            var labels = "";
            var values = "";

            // Defaults apply when the rule has no such field: DBK falls back to "A01", DBTYPE to
            // "PUR", and the other keys to the empty string.
            string tDocno; string nDocno; string tDocCount; string tHisDocno;
            string tDbk = "A01";
            string tFYear = "";
            string tYear = "";
            string tMonth = "";
            string tDocType = "PUR";
            string tNameDoc = "";

            var checkpoint = new List<Bob50Sql>();
            Bob50Sql cpSql;
            var parameters = new List<string>();
            Field field;

            bool dbkHisFound = false;

            LockBob50();

            try
            {
                // BOB50_PATH replaces the default folder for every table touched below. An
                // exception while evaluating any of these keys releases the lock before it is
                // rethrown as INTERNAL_ERROR.
                if ((field = GetBob50Field("BOB50_PATH", rule)) != null)
                    bob50Path = evaluator.Evaluate(field.Value, fields);
                if ((field = GetBob50Field("DBK", rule)) != null)
                    tDbk = evaluator.Evaluate(field.Value, fields);
                if ((field = GetBob50Field("FYEAR", rule)) != null)
                    tFYear = evaluator.Evaluate(field.Value, fields);
                if ((field = GetBob50Field("YEAR", rule)) != null)
                    tYear = evaluator.Evaluate(field.Value, fields);
                if ((field = GetBob50Field("MONTH", rule)) != null)
                    tMonth = evaluator.Evaluate(field.Value, fields);
                if ((field = GetBob50Field("DBTYPE", rule)) != null)
                    tDocType = evaluator.Evaluate(field.Value, fields);
                if ((field = GetBob50Field("NAMEDOC", rule)) != null)
                    tNameDoc = evaluator.Evaluate(field.Value, fields);
           }
            catch (Exception ex)
            {
                UnlockBob50();
                throw new ICException(ErrorCode.INTERNAL_ERROR, "Internal error",  ex);
            }

            // A null result from evaluating DBK, YEAR or MONTH stops the insert here; these three
            // values key the checkpoint deletes later on.
            if(tDbk == null || tYear == null || tMonth == null)
            {
                UnlockBob50();
                throw new ICException(ErrorCode.INVALID_PARAMETER, "Invalid parameter",  "Invalid parameters DBK, YEAR or MONTH");
            }

            try
            {
                // The quoted full file path of each .ADT table serves as the table name in the SQL
                // text.
                sqlPath = $@"""{bob50Path}AC_DBK.ADT""";
                sql = $"SELECT DBNODOCN_1, DBDOCCOUNT FROM {sqlPath} WHERE DBID = ?";

                var cmd = new OdbcCommand(sql) { Connection = _cnn };
                cmd.Parameters.AddWithValue("?", tDbk);
                var rdr = cmd.ExecuteReader();
                if (!rdr.Read())
                {
                    UnlockBob50();
                    throw new ICException(ErrorCode.INTERNAL_ERROR, "Internal error",  "SELECT FROM AC_DBK.DAT fail");
                }

                // A missing or null value counts as 0, and a value that is not Int32 throws
                // InvalidCastException, reported as "AC_DBK: SELECT FAILED". Example: DBNODOCN_1 =
                // 41 and DBDOCCOUNT = 7 give tDocno "41" for the new document, plus nDocno "42"
                // and tDocCount "8" to write back later. The stored DBNODOCN_1 is therefore the
                // number the next document takes.
                int value = rdr.FieldCount < 1 || rdr.GetValue(0) is DBNull || rdr.GetValue(0) == null ? 0 : (int)rdr.GetValue(0);

                nDocno = (value+1).ToString();
                tDocno = value.ToString();

                value = rdr.FieldCount < 2 || rdr.GetValue(1) is DBNull || rdr.GetValue(1) == null ? 0 : (int)rdr.GetValue(1);
                
                tDocCount = (value+1).ToString();
            }
            catch (Exception ex)
            {
                UnlockBob50();
                throw new ICException(ErrorCode.INTERNAL_ERROR, "Internal error", "AC_DBK: SELECT FAILED", ex);
            }
            try
            {
                // hack nbDocPerHis (DHNBRDOC) needs to be incremented for std bob50 system (without DrareNo) to work correctly
                sqlPath = $@"""{bob50Path}AC_DBKHIS.ADT""";
                sql = $"SELECT DHNBRDOC FROM {sqlPath} WHERE (DHID = ?) AND (DHFYEAR = ?) AND (DHYEAR = ?) AND (DHMONTH = ?) AND (DHTYPE = ?)";

                var cmd = new OdbcCommand(sql) { Connection = _cnn };
                cmd.Parameters.AddWithValue("?", tDbk);
                cmd.Parameters.AddWithValue("?", tFYear);
                cmd.Parameters.AddWithValue("?", tYear);
                cmd.Parameters.AddWithValue("?", tMonth);
                cmd.Parameters.AddWithValue("?", tDocType);
                var rdr = cmd.ExecuteReader();
                // With no matching AC_DBKHIS row, dbkHisFound stays false and value stays 0, so
                // tHisDocno is "1" and the final step inserts the row instead of updating it.
                // Otherwise, e.g. DHNBRDOC = 4 gives "5".
                int value = 0;
                if (rdr.Read())
                {
                    dbkHisFound = true;
                    value = rdr.FieldCount < 1 || rdr.GetValue(0) is DBNull || rdr.GetValue(0) == null ? 0 : (int)rdr.GetValue(0);
                }
                tHisDocno = (value + 1).ToString();
            }
            catch (Exception ex)
            {
                UnlockBob50();
                throw new ICException(ErrorCode.INTERNAL_ERROR, "Internal error", "AC_DBKHIS: SELECT FAILED", ex);
            }

            try
            { 
                parameters = new List<string>();

                // DBK is looked up and evaluated again here rather than reusing tDbk, so a rule
                // without a DBK field fails at this point despite the "A01" default used above.
                if ((field = GetBob50Field("DBK", rule)) == null)
                {
                    UnlockBob50();
                    throw new ICException(ErrorCode.INTERNAL_ERROR, "Internal error",  "AC_KHA01: Missing parameter: DBK");
                }
                AddBob50Field("TDBK", field, evaluator, fields, ref labels, ref values, ref parameters);

                if ((field = GetBob50Field("FYEAR", rule)) == null)
                {
                    UnlockBob50();
                    throw new ICException(ErrorCode.INTERNAL_ERROR, "Internal error",  "AC_KHA01: Missing parameter: FYEAR");
                }
                AddBob50Field("TFYEAR", field, evaluator, fields, ref labels, ref values, ref parameters);

                if ((field = GetBob50Field("YEAR", rule)) == null)
                {
                    UnlockBob50();
                    throw new ICException(ErrorCode.INTERNAL_ERROR, "Internal error",  "AC_KHA01: Missing parameter: YEAR");
                }
                AddBob50Field("TYEAR", field, evaluator, fields, ref labels, ref values, ref parameters);

                if ((field = GetBob50Field("MONTH", rule)) == null)
                {
                    UnlockBob50();
                    throw new ICException(ErrorCode.INTERNAL_ERROR, "Internal error",  "AC_KHA01: Missing parameter: MONTH");
                }
                AddBob50Field("TMONTH", field, evaluator, fields, ref labels, ref values, ref parameters);
                // TDOCNO is added by hand because its value comes from the AC_DBK read, not from a
                // rule field. The column list therefore starts TDBK,TFYEAR,TYEAR,TMONTH,TDOCNO.
                if (!string.IsNullOrEmpty(labels))
                    labels = $"{labels},";
                labels = $"{labels}TDOCNO";

                if (!string.IsNullOrEmpty(values))
                    values = $"{values},";
                values = $"{values}?";
                parameters.Add(tDocno);

                if ((field = GetBob50Field("DOCDATE", rule)) != null)
                    AddBob50Field("TDOCDATE", field, evaluator, fields, ref labels, ref values, ref parameters);

                if ((field = GetBob50Field("TYPE", rule)) == null)
                {
                    UnlockBob50();
                    throw new ICException(ErrorCode.INTERNAL_ERROR, "Internal error",  "AC_KHA01: Missing parameter: TYPE");
                }
                AddBob50Field("TTYPCIE", field, evaluator, fields, ref labels, ref values, ref parameters);

                if ((field = GetBob50Field("COMPANY", rule)) != null)
                    AddBob50Field("TCOMPAN", field, evaluator, fields, ref labels, ref values, ref parameters);

                if ((field = GetBob50Field("AMOUNT", rule)) != null)
                    AddBob50Field("TAMOUNT", field, evaluator, fields, ref labels, ref values, ref parameters);

                if ((field = GetBob50Field("REMINT", rule)) != null)
                    AddBob50Field("TREMINT", field, evaluator, fields, ref labels, ref values, ref parameters);
                         
                if ((field = GetBob50Field("REMEXT", rule)) != null)
                    AddBob50Field("TREMEXT", field, evaluator, fields, ref labels, ref values, ref parameters);
        
                if ((field = GetBob50Field("INTMODE", rule)) != null)
                    AddBob50Field("TINTMODE", field, evaluator, fields, ref labels, ref values, ref parameters);
               
                if ((field = GetBob50Field("ISBLOCKED", rule)) != null)
                    AddBob50Field("TISBLOCKED", field, evaluator, fields, ref labels, ref values, ref parameters);

                if ((field = GetBob50Field("NAMEDOC", rule)) != null)
                    AddBob50Field("TNAMEDOC", field, evaluator, fields, ref labels, ref values, ref parameters);

                sqlPath = $@"""{bob50Path}AC_KHA01.ADT""";
                sql = $"INSERT INTO {sqlPath} ({labels}) VALUES ({values})";

                var cmd = new OdbcCommand(sql) { Connection = _cnn };
                foreach (var parameter in parameters)
                {
                    cmd.Parameters.AddWithValue("?", parameter);
                }

                cmd.ExecuteNonQuery();

                // Recorded only after the insert has succeeded; the DELETE is keyed on tDbk,
                // tDocno, tYear and tMonth.
                cpSql = new Bob50Sql
                {
                    Sql = $"DELETE FROM {sqlPath} WHERE TDBK=? AND TDOCNO=? AND TYEAR=? AND TMONTH=?"
                };
                cpSql.Parameters.Add(tDbk);
                cpSql.Parameters.Add(tDocno);
                cpSql.Parameters.Add(tYear);
                cpSql.Parameters.Add(tMonth);
                checkpoint.Add(cpSql);
            }
            catch (Exception ex)
            {
                UnlockBob50();
                throw new ICException(ErrorCode.INTERNAL_ERROR, "Internal error", "AC_KHA01: INSERT FAILED", ex);
            }

            try
            {
                // Cleared so the AC_CHISTO statement starts with its own column, marker and
                // parameter lists.
                labels = values = "";
                parameters = new List<string>();

                if ((field = GetBob50Field("TYPE", rule)) == null)
                {
                    CleanupBob50(checkpoint);
                    UnlockBob50();
                    throw new ICException(ErrorCode.INTERNAL_ERROR, "Internal error",  "AC_CHISTO: Missing parameter: TYPE");
                }
                AddBob50Field("HTYPE", field, evaluator, fields, ref labels, ref values, ref parameters);

                if ((field = GetBob50Field("COMPANY", rule)) == null)
                {
                    CleanupBob50(checkpoint);
                    UnlockBob50();
                    throw new ICException(ErrorCode.INTERNAL_ERROR, "Internal error",  "AC_CHISTO: Missing parameter: COMPANY");
                }
                // COMPANY fills HID in this table, whereas in AC_KHA01 it filled TCOMPAN. TYPE,
                // COMPANY, FYEAR, DBK, DBTYPE, YEAR and MONTH are all required here, DBTYPE
                // included even though it had a default above.
                AddBob50Field("HID", field, evaluator, fields, ref labels, ref values, ref parameters);

                if ((field = GetBob50Field("FYEAR", rule)) == null)
                {
                    CleanupBob50(checkpoint);
                    UnlockBob50();
                    throw new ICException(ErrorCode.INTERNAL_ERROR, "Internal error", "Missing parameter: FYEAR");
                }
                AddBob50Field("HFYEAR", field, evaluator, fields, ref labels, ref values, ref parameters);

                if ((field = GetBob50Field("DBK", rule)) == null)
                {
                    CleanupBob50(checkpoint);
                    UnlockBob50();
                    throw new ICException(ErrorCode.INTERNAL_ERROR, "Internal error", "AC_CHISTO: Missing parameter: DBK");
                }
                AddBob50Field("HDBK", field, evaluator, fields, ref labels, ref values, ref parameters);
                if (!string.IsNullOrEmpty(labels))
                    labels = $"{labels},";
                labels = $"{labels}HDOCNO";

                if (!string.IsNullOrEmpty(values))
                    values = $"{values},";
                values = $"{values}?";
                parameters.Add(tDocno);

                if ((field = GetBob50Field("ORDERNO", rule)) != null)
                    AddBob50Field("HORDERNO", field, evaluator, fields, ref labels, ref values, ref parameters);

                if ((field = GetBob50Field("DBTYPE", rule)) == null)
                {
                    CleanupBob50(checkpoint);
                    UnlockBob50();
                    throw new ICException(ErrorCode.INTERNAL_ERROR, "Internal error", "AC_CHISTO: Missing parameter: DBTYPE");
                }
                AddBob50Field("HDBTYPE", field, evaluator, fields, ref labels, ref values, ref parameters);

                if ((field = GetBob50Field("YEAR", rule)) == null)
                {
                    CleanupBob50(checkpoint);
                    UnlockBob50();
                    throw new ICException(ErrorCode.INTERNAL_ERROR, "Internal error",  "AC_CHISTO: Missing parameter: YEAR");
                }
                AddBob50Field("HYEAR", field, evaluator, fields, ref labels, ref values, ref parameters);

                if ((field = GetBob50Field("MONTH", rule)) == null)
                {
                    CleanupBob50(checkpoint);
                    UnlockBob50();
                    throw new ICException(ErrorCode.INTERNAL_ERROR, "Internal error", "AC_CHISTO: Missing parameter: MONTH");
                }
                AddBob50Field("HMONTH", field, evaluator, fields, ref labels, ref values, ref parameters);

                if ((field = GetBob50Field("DOCDATE", rule)) != null)
                    AddBob50Field("HDOCDATE", field, evaluator, fields, ref labels, ref values, ref parameters);

                if ((field = GetBob50Field("DUEDATE", rule)) != null)
                    AddBob50Field("HDUEDATE", field, evaluator, fields, ref labels, ref values, ref parameters);

                if ((field = GetBob50Field("DISDATE", rule)) != null)
                    AddBob50Field("HDISDATE", field, evaluator, fields, ref labels, ref values, ref parameters);

                if ((field = GetBob50Field("DISRATE", rule)) != null)
                    AddBob50Field("HDISRATE", field, evaluator, fields, ref labels, ref values, ref parameters);

                if ((field = GetBob50Field("DISAMOUNT", rule)) != null)
                    AddBob50Field("HDISAMOUNT", field, evaluator, fields, ref labels, ref values, ref parameters);

                if ((field = GetBob50Field("REMINT", rule)) != null)
                    AddBob50Field("HREMINT", field, evaluator, fields, ref labels, ref values, ref parameters);
                  
                if ((field = GetBob50Field("REMEXT", rule)) != null)
                    AddBob50Field("HREMEXT", field, evaluator, fields, ref labels, ref values, ref parameters);
                
                if ((field = GetBob50Field("AMOUNT", rule)) != null)
                    AddBob50Field("HAMOUNT", field, evaluator, fields, ref labels, ref values, ref parameters, "-{0}");

                if ((field = GetBob50Field("BASE", rule)) != null)
                    AddBob50Field("HBASE", field, evaluator, fields, ref labels, ref values, ref parameters);

                if ((field = GetBob50Field("TAX", rule)) != null)
                    AddBob50Field("HTAX", field, evaluator, fields, ref labels, ref values, ref parameters);

                if ((field = GetBob50Field("CREATEDBY", rule)) != null)
                    AddBob50Field("CREATEDBY", field, evaluator, fields, ref labels, ref values, ref parameters);

                sqlPath = $@"""{bob50Path}AC_CHISTO.ADT""";
                sql = $"INSERT INTO {sqlPath} ({labels}) VALUES ({values})";
                var cmd = new OdbcCommand(sql) { Connection = _cnn };
                foreach (var parameter in parameters)
                {
                    cmd.Parameters.AddWithValue("?", parameter);
                }

                cmd.ExecuteNonQuery();
                cpSql = new Bob50Sql
                {
                    Sql = $"DELETE FROM {sqlPath} WHERE HDBK=? AND HDOCNO=? AND HYEAR=? AND HMONTH=?"
                };
                cpSql.Parameters.Add(tDbk);
                cpSql.Parameters.Add(tDocno);
                cpSql.Parameters.Add(tYear);
                cpSql.Parameters.Add(tMonth);
                checkpoint.Add(cpSql);
            }
            catch (Exception ex)
            {
                CleanupBob50(checkpoint);
                UnlockBob50();
                throw new ICException(ErrorCode.INTERNAL_ERROR, "Internal error", "AC_CHISTO: INSERT FAILED", ex);
            }

            try
            {
                parameters = new List<string>();
                // hack NbDoc need to be incremented for std bob50 system (without DrareNo) to work correctly
                sqlPath = $@"""{bob50Path}AC_DBK.ADT""";
                // Only DBID is bound; nDocno and tDocCount go into the SQL text as numbers built
                // from the Int32 reads above. A failure here runs the checkpoint deletes, which
                // remove both inserted rows.
                sql = $"UPDATE {sqlPath} SET DBNODOCN_1 = {nDocno}, DBDOCCOUNT = {tDocCount} WHERE DBID = ?";
                parameters.Add(tDbk);
                var cmd = new OdbcCommand(sql) { Connection = _cnn };
                foreach (var parameter in parameters)
                {
                    cmd.Parameters.AddWithValue("?", parameter);
                }

                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                CleanupBob50(checkpoint);
                UnlockBob50();
                throw new ICException(ErrorCode.INTERNAL_ERROR, "Internal error", "AC_DBK: UPDATE FAILED", ex);
            }
            parameters = new List<string>();
            // Writes DHNBRDOC as tHisDocno: an existing period row is updated, and a missing one
            // is inserted with DHISUNPOST set to 0.
            if (dbkHisFound)
            { 
                try
                {
                    // hack nbDocPerHis (DHNBRDOC) need to be incremented for std bob50 system (without DrareNo) to work correctly
                    sqlPath = $@"""{bob50Path}AC_DBKHIS.ADT""";
                    sql = $"UPDATE {sqlPath} SET DHNBRDOC = {tHisDocno} WHERE (DHID = ?) AND (DHFYEAR = ?) AND (DHYEAR = ?) AND (DHMONTH = ?) AND (DHTYPE = ?)";
                    parameters.Add(tDbk);
                    parameters.Add(tFYear);
                    parameters.Add(tYear);
                    parameters.Add(tMonth);
                    parameters.Add(tDocType);

                    var cmd = new OdbcCommand(sql) { Connection = _cnn };
                    foreach (var parameter in parameters)
                    {
                        cmd.Parameters.AddWithValue("?", parameter);
                    }
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    UnlockBob50();
                    throw new ICException(ErrorCode.INTERNAL_ERROR, "Internal error", "AC_DBKHIS: UPDATE FAILED", ex);
                }

            }
            else
            {
                try
                {
                    sqlPath = $@"""{bob50Path}AC_DBKHIS.ADT""";
                    sql = $"INSERT INTO {sqlPath} (DHID, DHFYEAR, DHYEAR, DHMONTH, DHTYPE, DHNBRDOC, DHISUNPOST) VALUES (?,?,?,?,?,{tHisDocno},0)";
                    parameters.Add(tDbk);
                    parameters.Add(tFYear);
                    parameters.Add(tYear);
                    parameters.Add(tMonth);
                    parameters.Add(tDocType);

                   
                    var cmd = new OdbcCommand(sql) { Connection = _cnn };
                    foreach (var parameter in parameters)
                    {
                        cmd.Parameters.AddWithValue("?", parameter);
                    }

                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    UnlockBob50();
                    throw new ICException(ErrorCode.INTERNAL_ERROR, "Internal error",  "AC_DBKHIS: INSERT FAILED", ex);
                }
            }

            UnlockBob50(); ;
            return true;
        }

        /// <summary>
        /// Appends one "COLUMN=?" assignment and its evaluated value, keeping setters and
        /// parameters in step for positional binding; two calls give "TREMINT=?,TREMEXT=?".
        /// </summary>
        private void SetBob50Field(string column, Field field, Evaluator evaluator, Dictionary<string, string> fields, ref string setters, ref List<string> parameters)
        {
            if (!string.IsNullOrEmpty(setters))
                setters = $"{setters},";
            setters = $"{setters}{column}";
            setters = $"{setters}=?";
            parameters.Add(evaluator.Evaluate(field.Value, fields));
        }

        /// <summary>
        /// Updates the AC_KHA01 rows whose TNAMEDOC matches, while holding the lock. Only REMINT,
        /// REMEXT, ISBLOCKED and NAMEDOC become assignments, in that order, and the NAMEDOC value
        /// is then appended as the WHERE parameter. Example: REMINT "paid" and NAMEDOC "doc1" give
        /// SET TREMINT=?,TNAMEDOC=? WHERE TNAMEDOC=?, bound to "paid", "doc1", "doc1". Without
        /// NAMEDOC, tNameDoc stays empty and the WHERE matches rows whose TNAMEDOC is the empty
        /// string.
        /// </summary>
        private bool UpdateBob50(Config.Rule rule, Evaluator evaluator, Dictionary<string, string> fields)
        {
            var bob50Path = Bob50;
            string sql; string sqlPath;

            string tDbk = "A01";
            string tFYear = "";
            string tYear = "";
            string tMonth = "";
            string tDocType = "PUR";
            string tNameDoc = "";

            var setters = "";
            LockBob50();
            try
            {
                Field field;
                if ((field = GetBob50Field("BOB50_PATH", rule)) != null)
                    bob50Path = evaluator.Evaluate(field.Value, fields);
                if ((field = GetBob50Field("DBK", rule)) != null)
                    tDbk = evaluator.Evaluate(field.Value, fields);
                if ((field = GetBob50Field("FYEAR", rule)) != null)
                    tFYear = evaluator.Evaluate(field.Value, fields);
                if ((field = GetBob50Field("YEAR", rule)) != null)
                    tYear = evaluator.Evaluate(field.Value, fields);
                if ((field = GetBob50Field("MONTH", rule)) != null)
                    tMonth = evaluator.Evaluate(field.Value, fields);
                if ((field = GetBob50Field("DBTYPE", rule)) != null)
                    tDocType = evaluator.Evaluate(field.Value, fields);
                if ((field = GetBob50Field("NAMEDOC", rule)) != null)
                    tNameDoc = evaluator.Evaluate(field.Value, fields);

                var parameters = new List<string>();

                if ((field = GetBob50Field("REMINT", rule)) != null)
                    SetBob50Field("TREMINT", field, evaluator, fields, ref setters, ref parameters);

                if ((field = GetBob50Field("REMEXT", rule)) != null)
                    SetBob50Field("TREMEXT", field, evaluator, fields, ref setters, ref parameters);

                if ((field = GetBob50Field("ISBLOCKED", rule)) != null)
                    SetBob50Field("TISBLOCKED", field, evaluator, fields, ref setters, ref parameters);

                if ((field = GetBob50Field("NAMEDOC", rule)) != null)
                    SetBob50Field("TNAMEDOC", field, evaluator, fields, ref setters, ref parameters);


                sqlPath = $@"""{bob50Path}AC_KHA01.ADT""";
                // Must be added after all SetBob50Field calls, because the WHERE marker is the
                // last ? in the statement.
                parameters.Add(tNameDoc);
                sql = $"UPDATE {sqlPath} SET {setters} WHERE TNAMEDOC=?";

                var cmd = new OdbcCommand(sql) { Connection = _cnn };
                foreach (var parameter in parameters)
                {
                    cmd.Parameters.AddWithValue("?", parameter);
                }

                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                UnlockBob50();
                throw new ICException(ErrorCode.INTERNAL_ERROR, "Internal error", "AC_KHA01: UPDATE FAILED", ex);
            }

            UnlockBob50(); ;
            return true;
        }



    }
}
