/*
 * Wraps a single SQLite database file in one DBCon object that reads and writes structure items,
 * images, calculation blobs, EEPROM records with their bus-type configurations, lookup tables and
 * view settings. ConnectDb must succeed first: it opens the shared connection field, and every
 * other method checks DBConnected before touching it, returning null, false or -1 when there is no
 * open connection. Writes go through ExecuteCommand with bound parameters. Reads each create a
 * command on the same connection, copy rows into CalcStruct, EEPROM, BusType or dictionary objects
 * and close the reader. EEPROM loaders then call GetEEPROMBusTypeConfigs for each record to attach
 * its Regions. Close disposes the connection and clears the field, so later calls fall back to
 * their not-connected results.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.Drawing.Imaging;

namespace ZenlaVio
{
    public class DBCon
    {
        /// <summary>
        /// The one connection shared by all methods; null before ConnectDb succeeds and after
        /// Close, which is how DBConnected tells the two states apart.
        /// </summary>
        private SQLiteConnection connection;

        /// <summary>
        /// Encodes an image into a byte array in the given format, such as PNG or JPEG, by saving
        /// it to an in-memory stream and copying the stream's contents out; the result is what
        /// AddImage expects as blob data.
        /// </summary>
        static public byte[] ImageToByte(Image image, ImageFormat format)
        {
            using (var ms = new MemoryStream())
            {
                image.Save(ms, format);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Builds a Bitmap from encoded image bytes, such as a blob returned by GetImage; the
        /// stream is left open because a GDI+ Bitmap reads from its source stream for as long as it
        /// lives.
        /// </summary>
        static public Image ByteToImage(byte[] imageBytes)
        {
            MemoryStream ms = new MemoryStream(imageBytes, 0, imageBytes.Length);
            ms.Write(imageBytes, 0, imageBytes.Length);
            Image image = new Bitmap(ms);
            return image;
        }

        /// <summary>
        /// Convenience overload that takes the parent, name and kn from a CalcStruct and returns
        /// the new row id, or -1 on failure.
        /// </summary>
        public int AddStructItem(CalcStruct cs, bool def)
        {
            return AddStructItem(cs.parent, cs.name, def, cs.kn);
        }

        /// <summary>
        /// Inserts one Struct row and returns its new rowid, or -1 when not connected or when the
        /// insert fails; the bool def is stored in the Type column, and the GetStruct readers bring
        /// it back as an int.
        /// </summary>
        public int AddStructItem(int parent, string name, bool def, int kn)
        {
            string command;
            SQLiteParameter[] parameters;
            if (!DBConnected())
                return -1;

            command = "Insert into Struct (ParentID, Name, Type, Kn) VALUES (@ParentID, @Name, @Type, @Kn)";
            parameters = new SQLiteParameter[]
                             {new SQLiteParameter("@ParentID", parent),
                                new SQLiteParameter("@Name", name),
                                new SQLiteParameter("@Type", def),
                                new SQLiteParameter("@Kn", kn)
                             };

            // last_insert_rowid is tied to the connection, so it has to run on the same shared
            // connection right after the insert; for example, a new row with rowid 42 makes this
            // method return 42.
            if (ExecuteCommand(command, parameters))
            {
                var c = connection.CreateCommand();
                c.CommandText = "SELECT last_insert_rowid()";
                return Convert.ToInt32(c.ExecuteScalar());
            }
            return -1;
        }

        public bool RenameStructItem(int id, string name)
        {
            return false;
        }

        public bool RemoveStructItem(int id)
        {
            return false;
        }

        /// <summary>
        /// Loads the Struct row whose rowid equals id, or returns null when no row matches, when
        /// not connected or on an SQLite error; if several rows were returned, the loop would keep
        /// the last one.
        /// </summary>
        public CalcStruct GetStruct(int id)
        {
            if (!DBConnected())
                return null;

            try
            {
                var c = connection.CreateCommand();
                c.CommandText = "SELECT * FROM Struct WHERE (rowid = " + id + ")";

                CalcStruct result = null;

                var reader = c.ExecuteReader();
                while (reader.Read())
                {
                    // Every Struct reader builds CalcStruct the same way: parent, kn, name and
                    // Type as an int, with id set from the ID column.
                    result = new CalcStruct(Convert.ToInt32(reader["ParentID"]),
                                                              Convert.ToInt32(reader["Kn"]), reader["Name"].ToString(), Convert.ToInt32(reader["Type"])) { id = Convert.ToInt32(reader["ID"]) };
                }
                reader.Close();
                return result;
            }
            catch (SQLiteException)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns every Struct row in the order SQLite returns it, an empty list for an empty
        /// table, or null when not connected or on an SQLite error.
        /// </summary>
        public List<CalcStruct> GetStucts()
        {
            if (!DBConnected())
                return null;

            try
            {
                List<CalcStruct> ret = new List<CalcStruct>();
                var c = connection.CreateCommand();
                c.CommandText = "SELECT * FROM Struct";
                var reader = c.ExecuteReader();
                while (reader.Read())
                {
                    ret.Add(new CalcStruct(Convert.ToInt32(reader["ParentID"]),
                                                              Convert.ToInt32(reader["Kn"]), reader["Name"].ToString(), Convert.ToInt32(reader["Type"])) { id = Convert.ToInt32(reader["ID"]) });
                }
                reader.Close();
                return ret;
            }
            catch (SQLiteException)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the direct children of parentID, sorted by name in ascending order, so the
        /// caller can expand a tree one level at a time.
        /// </summary>
        public List<CalcStruct> GetCildsStructs(int parentID)
        {
            if (!DBConnected())
                return null;

            try
            {
                List<CalcStruct> ret = new List<CalcStruct>();
                var c = connection.CreateCommand();
                c.CommandText = "SELECT * FROM Struct WHERE ParentId = " + parentID + " ORDER BY Name ASC";
                var reader = c.ExecuteReader();
                while (reader.Read())
                {
                    ret.Add(new CalcStruct(Convert.ToInt32(reader["ParentID"]),
                                                              Convert.ToInt32(reader["Kn"]), reader["Name"].ToString(), Convert.ToInt32(reader["Type"])) { id = Convert.ToInt32(reader["ID"]) });
                }
                reader.Close();
                return ret;
            }
            catch (SQLiteException)
            {
                return null;
            }
        }

        /// <summary>
        /// Matches names containing searchStr anywhere by wrapping it in % wildcards, so "amp"
        /// finds "Example"; an empty search string becomes "%%", which matches every row with a
        /// non-null name, and % or _ typed inside searchStr also act as wildcards.
        /// </summary>
        public List<CalcStruct> FindStructs(string searchStr)
        {
            if (!DBConnected())
                return null;

            try
            {
                List<CalcStruct> ret = new List<CalcStruct>();
                var c = connection.CreateCommand();
                c.CommandText = "SELECT * FROM Struct WHERE Name LIKE @search ORDER BY Name ASC";
                c.Parameters.AddWithValue("@search", "%" + searchStr + "%");
                var reader = c.ExecuteReader();
                while (reader.Read())
                {
                    ret.Add(new CalcStruct(Convert.ToInt32(reader["ParentID"]),
                                                              Convert.ToInt32(reader["Kn"]), reader["Name"].ToString(), Convert.ToInt32(reader["Type"])) { id = Convert.ToInt32(reader["ID"]) });
                }
                reader.Close();
                return ret;
            }
            catch (SQLiteException)
            {
                return null;
            }
        }
        /// <summary>
        /// Stores a named image blob and returns ExecuteCommand's result; the explicit String and
        /// Binary types make sure the bytes are bound as a blob and not as text.
        /// </summary>
        public bool AddImage(string name, byte[] img)
        {
            string command;
            SQLiteParameter[] parameters;
            if (!DBConnected())
                return false;

            command = "Insert into Images (Name, Image_Data) VALUES (@Name, @Image_Data)";
            parameters = new SQLiteParameter[]
                             {new SQLiteParameter("@Name", DbType.String),
                                new SQLiteParameter("@Image_Data", DbType.Binary)
                             };

            parameters[0].Value = name;
            parameters[1].Value = img;

            return ExecuteCommand(command, parameters);
        }
        /// <summary>
        /// Returns the blob stored under the exact name, or null when no row matches, when not
        /// connected or on an SQLite error; if several rows share the name, the last one read is
        /// returned.
        /// </summary>
        public byte[] GetImage(string name)
        {
            byte[] result;
            if (!DBConnected())
                return null;

            try
            {
                var c = connection.CreateCommand();
                c.CommandText = "SELECT Image_Data FROM Images WHERE (Name = @name)";
                c.Parameters.AddWithValue("@name", name);

                result = null;
                var reader = c.ExecuteReader();
                while (reader.Read())
                {
                    result = (byte[])reader[0];
                }
                reader.Close();
            }
            catch (SQLiteException)
            {
                return null;
            }
            return result;
        }
        /// <summary>
        /// Loads all images keyed by name; two rows with the same name make Dictionary.Add throw
        /// ArgumentException, which is not an SQLiteException, so it leaves this method and is not
        /// turned into a null return.
        /// </summary>
        public Dictionary<string, byte[]> GetImages()
        {
            if (!DBConnected())
                return null;

            try
            {
                Dictionary<string, byte[]> ret = new Dictionary<string, byte[]>();
                var c = connection.CreateCommand();
                c.CommandText = "SELECT Name, Image_Data FROM Images";
                var reader = c.ExecuteReader();
                while (reader.Read())
                {
                    ret.Add((string)reader[0], (byte[])reader[1]);
                }
                reader.Close();
                return ret;
            }
            catch (SQLiteException)
            {
                return null;
            }
        }

        /// <summary>
        /// Inserts a calculation blob under a caller-chosen ID; there is no connection check here
        /// because ExecuteCommand returns false when not connected.
        /// </summary>
        public bool AddCalc(int id, byte[] calc)
        {
            string command = "Insert into Calcs (ID, Calc) VALUES (@ID, @Calc)";
            SQLiteParameter[] parameters = new SQLiteParameter[]
                             {new SQLiteParameter("@ID", id),
                                new SQLiteParameter("@Calc", calc)
                             };

            return ExecuteCommand(command, parameters);
        }

        /// <summary>
        /// Returns the Calc blob for the ID, or null when no row matches, because ExecuteScalar
        /// returns null for an empty result and casting null to byte[] gives null.
        /// </summary>
        public byte[] GetCalc(int id)
        {
            if (!DBConnected())
                return null;

            try
            {
                var c = connection.CreateCommand();
                c.CommandText = "SELECT Calc FROM Calcs WHERE (ID = " + id + ")";

                return (byte[])c.ExecuteScalar();
            }
            catch (SQLiteException)
            {
                return null;
            }
        }

        public bool UpdateCalc(int id, string calc)
        {
            return false;
        }

        public bool RemoveCalc(int id)
        {
            return false;
        }


        public bool AddEEPROM(string eeprom)
        {
            string command = "Insert into EEPROMs (name) VALUES (@ID)";
            SQLiteParameter[] parameters = new SQLiteParameter[]
                             {new SQLiteParameter("@ID", eeprom),
                                new SQLiteParameter("@Calc", null)
                             };

            return ExecuteCommand(command, parameters);
        }

        /// <summary>
        /// Returns the rowid of the EEPROM with the exact name, or -1; a missing row makes
        /// ExecuteScalar return null, so the ?? supplies -1, and any exception, not just an SQLite
        /// one, also gives -1.
        /// </summary>
        public int GetEEPROMbyName(string eeprom)
        {
            if (!DBConnected())
                return -1;

            try
            {
                var c = connection.CreateCommand();
                c.CommandText = "SELECT rowid FROM EEPROMs WHERE (name = @name)";
                c.Parameters.AddWithValue("@name", eeprom);

                return Convert.ToInt32(c.ExecuteScalar() ?? -1);
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// Adds a bus-type configuration blob for an EEPROM rowid; GetEEPROMBusTypeConfigs later
        /// derives the bus type from the first byte of this blob, not from the bus_type column.
        /// </summary>
        public bool AddEEPROMConfig(int eeprom_id, int bustype, byte[] config)
        {
            string command = "Insert into EEPROMBusTypeConfigs (eeprom_id, bus_type, config) VALUES (@eeprom_id, @bus_type, @config)";
            SQLiteParameter[] parameters = new SQLiteParameter[]
                             {new SQLiteParameter("@eeprom_id", eeprom_id),
                                new SQLiteParameter("@bus_type", bustype),
                                new SQLiteParameter("@config", config)
                             };

            return ExecuteCommand(command, parameters);
        }



        // common routines -----------------------
        public bool ConnectDb(string dbFileName)
        {
            // Checking for the file first returns false without creating anything, and
            // FailIfMissing=true also makes the open fail instead of creating an empty database if
            // the file disappears before Open runs.
            if (!File.Exists(dbFileName))
                return false;

            try
            {
                connection = new SQLiteConnection("Data Source=" + dbFileName + "; Pooling=true; FailIfMissing=true");
                connection.Open();
                return true;
            }
            catch (SQLiteException)
            {
                // When Open fails, the half-created connection is disposed and the field cleared
                // so DBConnected reports false.
                connection.Dispose();
                connection = null;
                return false;
            }
        }

        public bool DBConnected()
        {
            // Requires both an existing connection object and the Open state; a connection that
            // was created but failed to open, or was closed elsewhere, counts as not connected.
            if (connection != null && connection.State == ConnectionState.Open)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Runs a non-query statement with the given parameters, which may be null, and returns
        /// true when it completes; not being connected or any exception at all returns false, so
        /// the caller cannot tell a constraint violation from a missing connection.
        /// </summary>
        public bool ExecuteCommand(string sql_command, SQLiteParameter[] parameters)
        {
            if (!DBConnected())
                return false;

            try
            {
                SQLiteCommand command = connection.CreateCommand();

                command.CommandText = sql_command;
                if (parameters != null)
                {
                    int i = 0;
                    while (i < parameters.Length)
                    {
                        SQLiteParameter parameter = parameters[i];
                        // Each SQLiteParameter object is added to this command's collection, so a
                        // parameter array should be built fresh for every call, as each caller
                        // here does.
                        command.Parameters.Add(parameter);
                        i++;
                    }
                }

                command.ExecuteNonQuery();
                return true;
            }
            catch (Exception e)
            {
                e.ToString();
                return false;
            }
        }

        /// <summary>
        /// Disposes only an open connection but always clears the field, so calling Close twice, or
        /// before ConnectDb, is harmless.
        /// </summary>
        public void Close()
        {
            if (DBConnected())
            {
                connection.Dispose();
            }
            connection = null;
        }

        /// <summary>
        /// Returns the manufacturer name for a rowid, or null when no row matches, thanks to the ?.
        /// on the scalar result.
        /// </summary>
        public string GetManufacturerById(int id)
        {
            if (!DBConnected())
                return null;

            try
            {
                    var c = connection.CreateCommand();
                    c.CommandText = "SELECT name FROM Manufacturers WHERE (rowid = " + id.ToString() + ")";

                    return c.ExecuteScalar()?.ToString();
            }
            catch (SQLiteException)
            {
                return null;
            }
        }

        /// <summary>
        /// Maps each manufacturer's rowid, as a string such as "3", to its name; column names are
        /// matched without regard to case, so "ROWID" and "Name" find rowid and name.
        /// </summary>
        public Dictionary<string, string> GetManufacturers()
        {
            if (!DBConnected())
                return null;

            try
            {
                    Dictionary<string, string> ret = new Dictionary<string, string>();
                    var c = connection.CreateCommand();
                    c.CommandText = "SELECT rowid, name FROM Manufacturers";

                    var reader = c.ExecuteReader();

                    while (reader.Read())
                    {
                        ret.Add(reader["ROWID"].ToString(), reader["Name"].ToString());
                    }
                    reader.Close();
                    return ret;
            }
            catch (SQLiteException)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the text of the Clocks row with this rowid, or null when no row matches, when
        /// not connected or on an SQLite error.
        /// </summary>
        public string GetClockText(int id)
        {
            if (!DBConnected())
                return null;

            try
            {
                    var c = connection.CreateCommand();
                    c.CommandText = "SELECT text FROM Clocks WHERE (rowid = " + id.ToString() + ")";

                    return c.ExecuteScalar()?.ToString();
            }
            catch (SQLiteException)
            {
                return null;
            }
        }

        /// <summary>
        /// Maps each Clocks rowid, as a string, to its text.
        /// </summary>
        public Dictionary<string, string> GetClock()
        {
            if (!DBConnected())
                return null;

            try
            {
                    Dictionary<string, string> ret = new Dictionary<string, string>();
                    var c = connection.CreateCommand();
                    c.CommandText = "SELECT rowid, text FROM Clocks";

                    var reader = c.ExecuteReader();

                    while (reader.Read())
                    {
                        ret.Add(reader["rowid"].ToString(), reader["text"].ToString());
                    }
                    reader.Close();
                    return ret;
            }
            catch (SQLiteException)
            {
                return null;
            }
        }

        /// <summary>
        /// Maps each bus-type name to a BusType built from its name and text; a repeated name makes
        /// Dictionary.Add throw ArgumentException, which is not caught here.
        /// </summary>
        public Dictionary<string,BusType> GetBusTypes()
        {
            if (!DBConnected())
                return null;

            try
            {
                    Dictionary<string, BusType> ret = new Dictionary<string, BusType>();
                    var c = connection.CreateCommand();
                    c.CommandText = "SELECT rowid, name, text FROM BusTypes";

                    var reader = c.ExecuteReader();

                    while (reader.Read())
                    {
                        BusType tmp = new BusType(reader["name"].ToString(), reader["text"].ToString());
                        ret.Add(reader["name"].ToString(), tmp);
                    }
                    reader.Close();
                    return ret;
            }
            catch (SQLiteException)
            {
                return null;
            }
        }

        /// <summary>
        /// Looks up name and text with two separate scalar queries on the same rowid; the text
        /// query runs only after a name has been found, and a missing rowid returns null.
        /// </summary>
        public BusType GetBusType(int id)
        {
            if (!DBConnected())
                return null;

            try
            {
                var c1 = connection.CreateCommand();
                c1.CommandText = "SELECT name FROM BusTypes WHERE (rowid = " + id.ToString() + ")";
                var c2 = connection.CreateCommand();
                c2.CommandText = "SELECT text FROM BusTypes WHERE (rowid = " + id.ToString() + ")";

                object name = c1.ExecuteScalar();
                return name == null ? null : new BusType(name.ToString(), c2.ExecuteScalar().ToString());
            }
            catch (SQLiteException)
            {
                return null;
            }
        }

        /// <summary>
        /// Looks up only the text by exact name and reuses the caller's name string in the result;
        /// it returns null when no row matches.
        /// </summary>
        public BusType GetBusType(string name)
        {
            if (!DBConnected())
                return null;

            try
            {
                var c2 = connection.CreateCommand();
                c2.CommandText = "SELECT text FROM BusTypes WHERE (name = @name)";
                c2.Parameters.AddWithValue("@name", name);

                object text = c2.ExecuteScalar();
                return text == null ? null : new BusType(name, text.ToString());
            }
            catch (SQLiteException)
            {
                return null;
            }
        }

        /// <summary>
        /// Loads every EEPROM keyed by name, with id, manufacturer and parent kept as strings, then
        /// attaches each record's Regions; a repeated name throws ArgumentException, which this
        /// catch does not handle.
        /// </summary>
        public Dictionary<string, EEPROM> GetEEPROMS()
        {
            if (!DBConnected())
                return null;

            try
            {
                Dictionary<string, EEPROM> ret = new Dictionary<string, EEPROM>();
                var c = connection.CreateCommand();
                c.CommandText = "SELECT rowid, name, parent, manufacturer FROM EEPROMS";

                var reader = c.ExecuteReader();

                while (reader.Read())
                {
                    EEPROM tmp = new EEPROM();
                    tmp.id = reader["rowid"].ToString();
                    tmp.name = reader["name"].ToString();
                    tmp.manufacturer = reader["manufacturer"].ToString();
                    tmp.parent = reader["parent"].ToString();
                    ret.Add(tmp.name, tmp);
                }
                reader.Close();

                // The config queries run only after the reader is closed, so each EEPROM's
                // GetEEPROMBusTypeConfigs call runs while this method has no reader open; id goes
                // back from a string such as "7" to the int 7.
                foreach (var item in ret)
                {
                    item.Value.SetRegions(this.GetEEPROMBusTypeConfigs(Convert.ToInt32(item.Value.id)));
                }
                return ret;
            }
            catch (SQLiteException)
            {
                return null;
            }
        }

        /// <summary>
        /// Same as GetEEPROMS, limited to rows whose parent equals parentId.
        /// </summary>
        public Dictionary<string, EEPROM> GetEEPROMSByParent(int parentId)
        {
            if (!DBConnected())
                return null;

            try
            {
                Dictionary<string, EEPROM> ret = new Dictionary<string, EEPROM>();
                var c = connection.CreateCommand();
                c.CommandText = "SELECT rowid, name, parent, manufacturer FROM EEPROMS WHERE (parent = " + parentId + ")";

                var reader = c.ExecuteReader();

                while (reader.Read())
                {
                    EEPROM tmp = new EEPROM();
                    tmp.id = reader["rowid"].ToString();
                    tmp.name = reader["name"].ToString();
                    tmp.manufacturer = reader["manufacturer"].ToString();
                    tmp.parent = reader["parent"].ToString();
                    ret.Add(tmp.name, tmp);
                }
                reader.Close();

                foreach (var item in ret)
                {
                    item.Value.SetRegions(this.GetEEPROMBusTypeConfigs(Convert.ToInt32(item.Value.id)));
                }
                return ret;
            }
            catch (SQLiteException)
            {
                return null;
            }
        }

        /// <summary>
        /// Substring search on EEPROM names using % wildcards on both sides, with the same Regions
        /// loading as GetEEPROMS; an empty findname matches every EEPROM with a non-null name.
        /// </summary>
        public Dictionary<string, EEPROM> FindEEPROMByName(string findname)
        {
            if (!DBConnected())
                return null;

            try
            {
                Dictionary<string, EEPROM> ret = new Dictionary<string, EEPROM>();
                var c = connection.CreateCommand();
                c.CommandText = "SELECT rowid, name, parent, manufacturer FROM EEPROMS WHERE (name LIKE @findname)";
                c.Parameters.AddWithValue("@findname", "%" + findname + "%");

                var reader = c.ExecuteReader();

                while (reader.Read())
                {
                    EEPROM tmp = new EEPROM();
                    tmp.id = reader["rowid"].ToString();
                    tmp.name = reader["name"].ToString();
                    tmp.manufacturer = reader["manufacturer"].ToString();
                    tmp.parent = reader["parent"].ToString();
                    ret.Add(tmp.name, tmp);
                }
                reader.Close();

                foreach (var item in ret)
                {
                    item.Value.SetRegions(this.GetEEPROMBusTypeConfigs(Convert.ToInt32(item.Value.id)));
                }
                return ret;
            }
            catch (SQLiteException)
            {
                return null;
            }
        }

        /// <summary>
        /// Always returns an EEPROM object when connected and no SQLite error occurs; if no row
        /// matches, its fields stay unset, Convert.ToInt32 turns a null id into 0, and the Regions
        /// come from configs whose eeprom_id is 0.
        /// </summary>
        public EEPROM GetEEPROM(int eepromId)
        {
            if (!DBConnected())
                return null;

            EEPROM ret;
            try
            {
                var c = connection.CreateCommand();
                c.CommandText = "SELECT rowid, name, manufacturer, parent FROM EEPROMS WHERE (rowid = " + eepromId + ")";

                var reader = c.ExecuteReader();

                ret = new EEPROM();
                while (reader.Read())
                {
                    ret.id = reader["rowid"].ToString();
                    ret.name = reader["name"].ToString();
                    ret.manufacturer = reader["manufacturer"].ToString();
                    ret.parent = reader["parent"].ToString();
                }
                reader.Close();
                ret.SetRegions(this.GetEEPROMBusTypeConfigs(Convert.ToInt32(ret.id)));

                return ret;
            }
            catch (SQLiteException)
            {
                return null;
            }
        }

        /// <summary>
        /// Looks up an EEPROM by exact name and behaves like the rowid overload: an unknown name
        /// still yields an EEPROM object, with Regions loaded for eeprom_id 0.
        /// </summary>
        public EEPROM GetEEPROM(string eepromName)
        {
            if (!DBConnected())
                return null;

            try
            {
                var c = connection.CreateCommand();
                c.CommandText = "SELECT rowid, name, manufacturer, parent FROM EEPROMS WHERE (name = @name)";
                c.Parameters.AddWithValue("@name", eepromName);

                var reader = c.ExecuteReader();

                EEPROM ret = new EEPROM();
                while (reader.Read())
                {
                    ret.id = reader["rowid"].ToString();
                    ret.name = reader["name"].ToString();
                    ret.manufacturer = reader["manufacturer"].ToString();
                    ret.parent = reader["parent"].ToString();
                }
                reader.Close();
                ret.SetRegions(this.GetEEPROMBusTypeConfigs(Convert.ToInt32(ret.id)));

                return ret;
            }
            catch (SQLiteException)
            {
                return null;
            }
        }

        /// <summary>
        /// Loads one configuration by its rowid, or returns null when no row matches; the bus_type
        /// column value goes into the BusTypeConfig's first argument here.
        /// </summary>
        public BusTypeConfig GetBusTypeConfig(int configId)
        {
            if (!DBConnected())
                return null;

            try
            {
                var command = connection.CreateCommand();
                command.CommandText = "SELECT * FROM EEPROMBusTypeConfigs WHERE (rowid = " + configId + ")";
                var reader = command.ExecuteReader();
                BusTypeConfig btConfig = null;

                while (reader.Read())
                {
                    btConfig = new BusTypeConfig(Convert.ToInt32(reader["bus_type"]), reader["config"] as byte[], reader["name"].ToString(), reader["note"].ToString());
                }
                reader.Close();
                return btConfig;
            }
            catch (SQLiteException)
            {
                return null;
            }
        }

        /// <summary>
        /// Collects an EEPROM's configurations keyed by the bus-type string decoded from the first
        /// byte of each config blob; this first argument to BusTypeConfig is the config's rowid.
        /// </summary>
        public Regions GetEEPROMBusTypeConfigs(int eepromId)
        {
            if (!DBConnected())
                return null;

            try
            {
                var command = connection.CreateCommand();
                command.CommandText = "SELECT * FROM EEPROMBusTypeConfigs WHERE (eeprom_id = " + eepromId + ")";
                var reader = command.ExecuteReader();
                Dictionary<string, BusTypeConfig> regions = new Dictionary<string, BusTypeConfig>();
                string mainInterface = string.Empty;
                while (reader.Read())
                {
                    // The config blob needs at least one byte, because its first byte is turned
                    // into a BusType and then into the dictionary key; an empty blob throws
                    // IndexOutOfRangeException, which this catch does not handle.
                    var bustypeStr = BusType.BusTypeToString(BusType.ByteToBusType(((byte[])reader["config"])[0]));
                    var configId = Convert.ToInt32(reader["rowid"]);
                    var config = (byte[])reader["config"];
                    var configName = reader["name"].ToString();
                    // Any row with a non-empty note marks its bus type as the main interface; if
                    // several rows have notes, the last one read wins, and two configs decoding to
                    // the same bus type make Dictionary.Add throw ArgumentException.
                    if (reader["Note"].ToString() != string.Empty)
                        mainInterface = bustypeStr;
                    regions.Add(bustypeStr, new BusTypeConfig(configId, config, configName, reader["note"].ToString()));
                }
                reader.Close();
                Regions ret = new Regions(regions);
                // MainInterface is assigned only when some row had a note, so otherwise Regions
                // keeps whatever default its constructor set.
                if (mainInterface != string.Empty)
                    ret.MainInterface = mainInterface;
                return ret;
            }
            catch (SQLiteException)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the DefaultView setting text, or null when the row does not exist, when not
        /// connected or on an SQLite error.
        /// </summary>
        public string GetDefaultView()
        {
            if (!DBConnected())
                return null;
            try
            {
                var command = connection.CreateCommand();
                command.CommandText = "SELECT text FROM ViewProperties WHERE (propName = 'DefaultView')";
                return command.ExecuteScalar()?.ToString();
            }
            catch (SQLiteException)
            {
                return null;
            }
        }

        /// <summary>
        /// Reads the AutoSave setting: any non-empty text means true, while a missing row or a NULL
        /// value becomes "" through Convert.ToString and means false; for example, text '1' gives
        /// true and '' gives false.
        /// </summary>
        public bool GetAutoSave()
        {
            bool ret = false;
            if (!DBConnected())
                return false;
            try
            {
                var command = connection.CreateCommand();
                command.CommandText = "SELECT [text] FROM viewproperties WHERE ([propName] = 'AutoSave')";
                if (Convert.ToString(command.ExecuteScalar()) != string.Empty)
                    ret = true;
                else
                    ret = false;
            }
            catch (SQLiteException)
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Stores AutoSave as '1' or an empty string, matching how GetAutoSave reads it; UPDATE
        /// changes only an existing AutoSave row, so when the row is missing nothing is written and
        /// nothing is reported.
        /// </summary>
        public void SetAutoSave(bool val)
        {
            if (!DBConnected())
                return;

            try
            {
                SQLiteCommand command = connection.CreateCommand();

                if (val)
                {
                    command.CommandText = "UPDATE viewproperties SET [text]='1' WHERE ([propName] = 'AutoSave')";
                }
                else
                {
                    command.CommandText = "UPDATE viewproperties SET [text]='' WHERE ([propName] = 'AutoSave')";
                }

                command.ExecuteNonQuery();
            }
            catch (SQLiteException)
            {
            }
        }
    }
}
