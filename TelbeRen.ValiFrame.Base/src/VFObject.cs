using System.IO;
using System.Data;
using System.Collections;
using Microsoft.Win32;
using System.Text;
using System;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Logging;

namespace TelbeRen.ValiFrame.Base {

  [Serializable]
  public class VFObject : IComparable, IVFObject {
    #region constructors/destructors
    /// <summary>
    /// The counter increment, the ID assignment and the table insert happen under one lock, so
    /// objects built on two threads at once get distinct IDs; the first object gets ID 1, since the
    /// counter starts at 0 and is read after incrementing.
    /// </summary>
    public VFObject() {
      lock(m_allObjectsList) {
        m_objectCounter++;
        m_uniqueRuntimeID=ObjectCounter;
        // The default name embeds the runtime ID and the type name, e.g. "Object 7
        // TelbeRen.ValiFrame.Base.VFObject".
        Name=string.Format("Object {0} {1}",UniqueRuntimeID,GetType());
        AddObject(m_uniqueRuntimeID, this);        
      }
    }
    /// <summary>
    /// Same steps as the parameterless constructor, but the given name is kept exactly as passed.
    /// </summary>
    public VFObject(string name) {
      lock(m_allObjectsList) {
        m_objectCounter++;
        m_uniqueRuntimeID=ObjectCounter;
        Name=name;
        AddObject(m_uniqueRuntimeID, this);        
      }
    }
    /// <summary>
    /// Runs on the finalizer thread after the object has been collected; it takes the same lock as
    /// the constructors, removes the entry for this ID and counts the object as deleted.
    /// </summary>
    ~VFObject() {
      lock(m_allObjectsList) {
        AllObjectsList.Remove(UniqueRuntimeID);        
        m_deletedObjectCounter++;
      }
    }
    /// <summary>
    /// Instance property over a static count, so every object reports the same program-wide number
    /// of finalized VFObjects.
    /// </summary>
    public long DeletedObjectCounter {
      get {
        return m_deletedObjectCounter;
      }
    }
    /// <summary>
    /// Copies only Name and Description into obj; its ID, timestamp, category and registry key stay
    /// as they were.
    /// </summary>
    public virtual void CopyTo(VFObject obj) {
      obj.Name = Name;
      obj.Description = Description;
    }

    public static VFObjectComparer GetComparer() {
      return new VFObjectComparer();
    }
    /// <summary>
    /// class for sorting VFObject classes based on Names
    /// </summary>
    public class VFObjectComparer : IComparer {
      #region IComparer Members

      /// <summary>
      /// Delegates to the CompareTo of a, so both arguments must be VFObject instances or the cast
      /// throws InvalidCastException.
      /// </summary>
      public int Compare(object a, object b) {
        return ((VFObject)a).CompareTo(b);
      }

      #endregion
    }
    /// <summary>
    /// Orders by Name with string.CompareTo, which is culture-sensitive, e.g. "Alpha" before "beta"
    /// gives a negative result.
    /// </summary>
    public int CompareTo(object obj) {
      VFObject comp=(VFObject)obj;
      return Name.CompareTo(comp.Name);      
    }
    #endregion
    #region logging facility
    /// <summary>
    /// All objects share the one VFLogger.Instance; every failure below is reported through it at
    /// Critical level.
    /// </summary>
    public VFLogger Log {
      get {
        return VFLogger.Instance;
      }
    }
    #endregion
    #region unqiue ID
    private long m_uniqueRuntimeID;    
    /// <summary>
    /// Set once in the constructor and never changed; it is the key into the object table and the
    /// ID written to both the data set and the binary record.
    /// </summary>
    public virtual long UniqueRuntimeID {

      get {
        return m_uniqueRuntimeID;
      }    
    }
    #endregion

    #region ObjectCounter
    /// <summary>
    /// Both counters are static and are only changed while the object table is locked, in the
    /// constructors and the finalizer.
    /// </summary>
    private static long m_deletedObjectCounter=0;
    private static long m_objectCounter=0;
    public long ObjectCounter {
      get {        
        return m_objectCounter;
      }
    }
    #endregion

    #region Name    
    /// <summary>
    /// Name used somewhere on the windows GUI
    /// </summary>   
    private string m_name;
    /// <summary>
    /// ReplaceSpecialCharacters keeps ASCII letters, digits, underscore and hyphen; anything else,
    /// spaces and non-ASCII letters included, is replaced.
    /// </summary>
    private static string m_allowedCharacters="abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789_-";
    public override string ToString() {
      return Name;
    }
    #region serialization to/from strings
    /// <summary>
    /// Writes the ToString text, by default the Name, as one length-prefixed string; FromBinary
    /// reads exactly one such string back, so overrides of the two must stay in step.
    /// </summary>
    public virtual void ToBinary(BinaryWriter binaryWriter) {
      binaryWriter.Write(ToString());
    }

    /// <summary>
    /// In the base form the whole string becomes the Name and parsing never fails.
    /// </summary>
    public virtual bool FromString(string  str) {
      Name=str;
      return true;
    }
    /// <summary>
    /// A read past the stream end or a malformed string is logged and turned into false instead of
    /// an exception.
    /// </summary>
    public virtual bool FromBinary(BinaryReader binaryReader) {
      try {
        string str=binaryReader.ReadString();
        if (!FromString(str)) return false;
      
      }
      catch (Exception ex) {
        Log.Critical(ex);
        Log.Critical("Could not read string from binary reader");
        return false;
      }
      return true;
    }
    public string Name {
      get {
        return m_name;
      }
      set {
        m_name=value;
      }
    }

    /// <summary>
    /// Every character outside the allowed set becomes '_', e.g. "My Test.1" becomes "My_Test_1".
    /// </summary>
    public string NameWithoutSpecialCharacters {
      get {        
        return ReplaceSpecialCharacters(Name,null,'_');
      }
    }
    /// <summary>
    /// replaces all special characters to another character which is allowed
    /// </summary>
    /// <param name="str">string</param>    
    /// <param name="additionalAllowedCharacters">list of additional allowed characters</param>
    /// <param name="replacement">replacement character</param>
    /// <returns></returns>
    public static string ReplaceSpecialCharacters(string str, char[] additionalAllowedCharacters, char replacement) {
      // Works on a copy, so the input is untouched, and the result always has the input's length,
      // each disallowed character replaced one for one.
      StringBuilder strBuilder=new StringBuilder(str);
      for (int i=0;i<strBuilder.Length;i++) {
        bool found=false;
        foreach (char c in m_allowedCharacters.ToCharArray()) {
          if (strBuilder[i]==c) {
            found=true;
            break;
          }
        }
        // The extra characters are checked only when the built-in set has no match; passing null
        // allows nothing more.
        if (!found && additionalAllowedCharacters!=null) {
          foreach (char c in additionalAllowedCharacters) {
            if (strBuilder[i]==c) {
              found=true;
              break;
            }
          }
        }
        if (!found) {
          strBuilder[i]=replacement;
        }
      }
      return strBuilder.ToString();
    }

    /// <summary>
    /// Description used somewhere on the windows GUI
    /// </summary>
    private string m_description = "";
    /// <summary>
    /// Defaults to an empty string.
    /// </summary>
    public virtual string Description {
      get {return m_description;}
      set {m_description = value;}
    }

    /// <summary>
    /// Category used in the plugin framework descriptor files to
    /// link classes to categories.
    /// </summary>
    private string m_Category;
    public string Category {
      get { return m_Category; }
      set { m_Category = value; }
    }
    #endregion
    #endregion
    #region member variables
    /// <summary>
    /// Set per instance to the local time of construction; CopyTo doesn't transfer it.
    /// </summary>
    private DateTime m_timeStamp=DateTime.Now;
    public DateTime TimeStamp {
      get {return m_timeStamp;}
      set {m_timeStamp=value;}
    }
    #endregion
    #region object list functions

    /// <summary>
    /// Holds weak references only, so the table never keeps an object alive; an entry stays until
    /// the finalizer or CleanUpAllObjectsList removes it. The table itself is the lock object for
    /// these changes.
    /// </summary>
    private static Hashtable m_allObjectsList=new Hashtable();   
    private static Hashtable AllObjectsList {
      get {
        return m_allObjectsList;
      }
    }
    /// <summary>
    /// Counts table entries, which can include objects already collected whose finalizer has not
    /// yet run.
    /// </summary>
    public static int TotalNumberOfObjects {
      get {
        return AllObjectsList.Keys.Count;
      }
    }
    private void AddObject(long uniqueRuntimeID, VFObject obj) {
      // Hashtable.Add throws on a duplicate key; IDs come from the counter that each constructor
      // increments under the lock, so every constructor adds a new key.
      AllObjectsList.Add(uniqueRuntimeID,new WeakReference(obj));
    }
    /// <summary>
    /// Returns null both for an unknown ID and for an ID whose object has been collected.
    /// </summary>
    public static VFObject GetObject(long uniqueRuntimeID) {
      if (!AllObjectsList.ContainsKey(uniqueRuntimeID))      
        return null;
      return ((WeakReference) AllObjectsList[uniqueRuntimeID]).Target as VFObject;
    }
    /// <summary>
    /// Checked under the lock, so a nested call on the same thread, which the reentrant lock lets
    /// through, returns at once.
    /// </summary>
    private static bool m_cleanUpInProgress=false;
    /// <summary>
    /// Rebuilds the shared table in place with only live entries, e.g. IDs 1, 2, 3 where object 2
    /// was collected leave 1 and 3. Failures are logged and the guard is reset either way.
    /// </summary>
    protected void CleanUpAllObjectsList() {
      lock(m_allObjectsList) {
      if (m_cleanUpInProgress) return;   
      m_cleanUpInProgress=true;
      int n=AllObjectsList.Keys.Count;      
      Hashtable tmpList=new Hashtable();
      try {
        // Only entries whose target is still alive are copied; collected entries are dropped when
        // the list is refilled.
        foreach (long id in AllObjectsList.Keys) {
          if (GetObject(id)!=null) {
            tmpList.Add(id,AllObjectsList[id]);            
          }        
        }      
        // The list is refilled in place only when enumeration completed.
        m_allObjectsList.Clear();
        foreach (DictionaryEntry entry in tmpList) m_allObjectsList.Add(entry.Key, entry.Value);
      }
      catch (Exception ex) {
        Log.Critical(ex);      
      }
      m_cleanUpInProgress=false;
      }
    }
    #endregion
    
    #region serialization/deserialization
    #region XML serialization for data binding

    #region DataSet
    /// <summary>
    /// Write this class content to a data set
    /// </summary>
    /// <returns></returns>
    public virtual System.Data.DataSet ToDataSet() {
      // Builds one table named "Tbl" with Int64 columns ID and PID and string columns T, N and V;
      // FromDataSet and FromDataTable look up the same table and column names.
      DataSet dataSet=new DataSet();
      DataTable dataTable=new DataTable("Tbl");
      
      DataColumn dc = new DataColumn();
      dc.DataType=Type.GetType("System.Int64");
      dc.ColumnName = "ID";
      dataTable.Columns.Add(dc);

      dc= new DataColumn();
      dc.DataType=Type.GetType("System.Int64");
      dc.ColumnName = "PID";
      dataTable.Columns.Add(dc);

      dc = new DataColumn();
      dc.DataType=Type.GetType("System.String");
      dc.ColumnName = "T";
      dataTable.Columns.Add(dc);
      
      dc = new DataColumn();
      dc.DataType=Type.GetType("System.String");
      dc.ColumnName = "N";
      dataTable.Columns.Add(dc);
      
      dc = new DataColumn();
      dc.DataType=Type.GetType("System.String");
      dc.ColumnName = "V";
      dataTable.Columns.Add(dc);
      
      dc = new DataColumn();
      dc.DataType=Type.GetType("System.String");

      
      dataSet.Tables.Add(dataTable);
      // This object becomes the first row and is its own parent, its PID equal to its ID.
      AppendTo(dataTable,UniqueRuntimeID);      
      return dataSet;
    }
    /// <summary>
    /// Adds one row with the ID, the parent ID, the full type name, the Name and the ToString text
    /// as value; FromDataTable reads the value back through FromSerializationString.
    /// </summary>
    public virtual void AppendTo(System.Data.DataTable dataTable, long parentID) {
      if (dataTable==null)
        Log.Critical("Data table reference is null");
      DataRow dr=dataTable.NewRow();
      dr["ID"]=UniqueRuntimeID;
      dr["PID"]=parentID;
      dr["T"]=GetType().ToString();
      dr["N"]=Name;
      dr["V"]=ToString();            
      dataTable.Rows.Add(dr);      
    }
    #endregion

    /// <summary>
    /// Writes Int64 ID, Int64 parent ID, Int32 type ID, the Name, then whatever ToBinary writes;
    /// FromBinaryReader reads the fields in the same order. The type ID is the one subscribed for
    /// the full type name, or -1 when none is.
    /// </summary>
    public virtual void AppendTo(BinaryWriter binaryWriter, long parentID) {
      if (binaryWriter==null) Log.Critical("Binary writer reference is null");                 
      object oTypeID = TypeIDHashTable[GetType().ToString()];
      if (oTypeID==null) oTypeID=-1;            
      binaryWriter.Write(UniqueRuntimeID);
      binaryWriter.Write(parentID);
      binaryWriter.Write((int) oTypeID);
      binaryWriter.Write(Name);
      ToBinary(binaryWriter);            
    }
    private static Hashtable m_typeIDHashTable=new Hashtable();
    private static Hashtable m_typeNameHashTable=new Hashtable();
    /// <summary>
    /// Registers the pair in both directions; as the tables are static and Hashtable.Add throws on
    /// a duplicate key, each type name and each ID can be subscribed only once per process.
    /// </summary>
    protected void SubscribeType(int typeID, string typeName) {
      TypeIDHashTable.Add(typeName, typeID);
      TypeNameHashTable.Add(typeID, typeName);
    }
    protected static Hashtable TypeIDHashTable {
      get {
        return m_typeIDHashTable;
      }
    }
    protected static Hashtable TypeNameHashTable {
      get {
        return m_typeNameHashTable;
      }
    }                    
    #region file
    /// <summary>
    /// ToDataSet runs before the try, so only failures of the XML write itself are caught and
    /// turned into false.
    /// </summary>
    public virtual bool SaveTo(string fileName) {      
      DataSet dataSet=ToDataSet();
      try {
        dataSet.WriteXml(fileName);
      }
      catch (Exception ex) {
        Log.Critical(ex);
        Log.Critical("Could not save object to \"" + fileName + "\"");
        return false;
      }
      return true;
    }    
    /// <summary>
    /// Adds ".bin" unless the name already ends with it, e.g. "run1" is written to "run1.bin" while
    /// "run1.bin" is used as is. The suffix check runs before the try, so the name must be at least
    /// four characters long.
    /// </summary>
    public virtual bool SaveBinaryTo(string fileName) {
      string binaryExtension;
      string ext = fileName.Substring(fileName.Length - 4);

      if (ext != ".bin") binaryExtension = ".bin";
      else binaryExtension = "";
      try {
        Stream stream=File.OpenWrite(fileName + binaryExtension);
        if (!SaveBinaryTo(stream)) return false;
        stream.Close();
      }
      catch (Exception ex) {
        Log.Critical(ex);
        Log.Critical("Could not save object to \"" + fileName + binaryExtension  + "\"");
        return false;
      }
      return true;
    }
    #endregion

    #region stream
    /// <summary>
    /// Same XML output as the file overload, written to the caller's stream, which is not closed
    /// here.
    /// </summary>
    public virtual bool SaveTo(Stream stream) {
      DataSet dataSet=ToDataSet();
      try {
        dataSet.WriteXml(stream);
      }
      catch (Exception ex) {
        Log.Critical(ex);
        Log.Critical("Could not save object to a stream");
        return false;
      }
      return true;
    }
    #endregion
    #region registry
    /// <summary>
    /// Save object to default location in registry
    /// </summary>
    /// <returns></returns>
    public virtual bool Save() {
      return Save(RegistryParentKey);
    }
    /// <summary>
    /// Save objects to registry
    /// </summary>
    /// <param name="parentKeyName">Name of the regisry parent where content will be written to</param>
    /// <returns></returns>
    public virtual bool Save(string parentKeyName) {
      // The key is stored first, so later parameterless Save or Load calls use it even when this
      // call fails; the writing itself is done by VFXml2Serializer.Instance.
      RegistryParentKey=parentKeyName;
      string absoluteRegistryPath="";
      try {
        VFXml2Serializer.Instance.Save(this, parentKeyName);
      }
      catch (Exception ex) {
        Log.Critical(ex);
        Log.Critical("Could not write object \"" + Name + "\" content to registry under key \"" + absoluteRegistryPath + "\"");                    
        return false;
      }
      return true;
    }
    #region settings registry path
    /// <summary>
    /// Static, so a change applies to every object.
    /// </summary>
    static private string m_registryRootKey = @"SOFTWARE\TelbeRen\ValiFrame";
    static public string RegistryRootKey {
      get {return m_registryRootKey;}
      set {m_registryRootKey = value;}
    }
    #endregion
    #region registry parent key
    private string m_registryParentKey="";
    /// <summary>
    /// Defaults to empty, which is what Save() and Load() pass on until a key has been given.
    /// </summary>
    public virtual string RegistryParentKey {
      get {
        return m_registryParentKey;
      }
      set {
        if (m_registryParentKey!=value) {
          m_registryParentKey=value;          
        }
      }
    }
    #endregion
    #region registry header key
    /// <summary>
    /// Lets GetSettingsNodePath keep '/' as the separator between path parts.
    /// </summary>
    private static char[] m_nodePathAdditionalAllowedCharacters=new char[]{'/'};
    /// <summary>
    /// creates a node path string from the keyName
    /// </summary>
    /// <param name="keyName"></param>
    /// <returns></returns>
    protected string GetSettingsNodePath(string keyName) {
      // Backslashes become '/' and other disallowed characters '_', e.g. "Tools\My Item" gives
      // "ValiFrame/Tools/My_Item".
      string path="ValiFrame/" + keyName;
      path=path.Replace(@"\","/");
      path= ReplaceSpecialCharacters(path, m_nodePathAdditionalAllowedCharacters, '_');                  
      return path;
    }
    protected string GetSettingsNodeName(string nodeName) {
      // No extra characters are allowed here, so '/' and '\' become '_' too, e.g. "a/b c" gives
      // "a_b_c".
      string path= ReplaceSpecialCharacters(nodeName, new char[0], '_');      
      return path;
    }
    #endregion

    #endregion
    #endregion
    #region methods
    #region XML serialization
    /// <summary>
    /// Writes this object as the root record with its own ID as parent ID; the stream is left open
    /// for the caller.
    /// </summary>
    public virtual bool SaveBinaryTo(Stream stream) {
      try {
        BinaryWriter binaryWriter = new BinaryWriter(stream);
        AppendTo(binaryWriter,UniqueRuntimeID);
      }
      catch (Exception ex) {
        Log.Critical(ex);
        Log.Critical("Could not save object binary to a stream");
        return false;
      }
      return true;
    }
    /// <summary>
    /// A parse failure and a content failure are logged separately and both return false.
    /// </summary>
    public virtual bool LoadFrom(string fileName) {      
      DataSet dataSet=new DataSet();
      try {
        dataSet.ReadXml(fileName);
      }
      catch (Exception ex) {
        Log.Critical(ex);
        Log.Critical("Could not load object from \"" + fileName + "\"");        
        return false;
      }
      if (!FromDataSet(dataSet)) {
        Log.Critical("Could not load object content from data set");
        return false;
      }
      return true;
    }    
    /// <summary>
    /// Uses the same ".bin" suffix rule as SaveBinaryTo(string), so a save and a load with the same
    /// name reach the same file.
    /// </summary>
    public virtual bool LoadBinaryFrom(string fileName) {
      string bext;
      string ext = fileName.Substring(fileName.Length - 4);

      if (ext != ".bin") bext = ".bin";
      else bext = "";
        
      try {
        Stream stream=File.OpenRead(fileName + bext);
        if (!LoadBinaryFrom(stream)) return false;
        stream.Close();
      }
      catch (Exception ex) {
        Log.Critical(ex);
        Log.Critical("Could not load object from \"" + fileName + bext + "\"");
        return false;
      }
      return true;
    }
    /// <summary>
    /// Same as the file overload, reading XML from the given stream.
    /// </summary>
    public virtual bool LoadFrom(Stream stream) {
      DataSet dataSet=new DataSet();
      try {
        dataSet.ReadXml(stream);
      }
      catch (Exception ex) {
        Log.Critical(ex);
        Log.Critical("Could not load object from a stream");
        return false;
      }
      if (!FromDataSet(dataSet)) {
        Log.Critical("Could not load object content from data set");
        return false;
      }
      return true;
    }    
    /// <summary>
    /// Same as the file overload, reading XML from the given text reader.
    /// </summary>
    public virtual bool LoadFrom(TextReader textReader) {
      DataSet dataSet=new DataSet();
      try {
        dataSet.ReadXml(textReader);
      }
      catch (Exception ex) {
        Log.Critical(ex);
        Log.Critical("Could not load object from a stream");
        return false;
      }
      if (!FromDataSet(dataSet)) {
        Log.Critical("Could not load object content from data set");
        return false;
      }
      return true;
    }    
    #region registry
    /// <summary>
    /// Loads the object content from the default registry key
    /// </summary>
    /// <returns></returns>
    public virtual bool Load() {
      return Load(RegistryParentKey);
    }
    /// <summary>
    /// Mirrors Save(string): the key is stored before VFXml2Serializer.Instance fills this object
    /// from it.
    /// </summary>
    public virtual bool Load(string parentKeyName) {
      // initialize registry parent key member
      RegistryParentKey=parentKeyName;
      string absoluteRegistryPath="";                
      try {
        VFXml2Serializer.Instance.Load(this, parentKeyName);
      }
      catch (Exception ex) {
        Log.Critical(ex);
        Log.Critical("Could not read object \"" + Name + "\" content from registry under key \"" + absoluteRegistryPath + "\"");                    
        return false;
      }
      return true;
    }
    #endregion
    #endregion
    
    #region content initialization
    /// <summary>
    /// Clears the shared loaded-objects table, reads records from the current stream position and
    /// then links references; the table is left filled afterwards.
    /// </summary>
    public virtual bool LoadBinaryFrom(Stream stream) {
      try {
        BinaryReader binaryReader = new BinaryReader(stream);        
        VFReference.LoadedObjectsHashTable.Clear();
        long loadedRootID;
        if (!FromBinaryReader(binaryReader, out loadedRootID)) return false;
        VFReference.ConnectLoadedReferences();
      }
      catch (Exception ex) {
        Log.Critical(ex);
        Log.Critical("Could not load object binary from a stream");
        return false;
      }
      return true;
    }    
    /// <summary>
    /// Starts at row 0 with an empty loaded-objects table; FromDataTable advances the row index as
    /// rows are used, references are connected only once reading is done, and the table is then
    /// cleared again.
    /// </summary>
    public virtual bool FromDataSet(DataSet dataSet) {
      DataTable dataTable=dataSet.Tables["Tbl"];
      VFReference.LoadedObjectsHashTable.Clear();
      int dataTableRowIndex=0;
      if (!FromDataTable(dataTable, ref dataTableRowIndex)) {
        Log.Critical("Could not load object from data set");
        return false;
      }
      VFReference.ConnectLoadedReferences();      
      VFReference.LoadedObjectsHashTable.Clear();
      return true;
    }
    public virtual bool FromDataTable(DataTable dataTable, ref int rowIndex) {      
      // An index at or past the last row means nothing is left and counts as success.
      if (rowIndex>=dataTable.Rows.Count) return true;
      DataRow dr=dataTable.Rows[rowIndex];
      // Parsing the ID from its text works whether the column comes back typed as Int64 or, after
      // XML read without a schema, as a string.
      long id=Convert.ToInt64(dr["ID"].ToString());
      string t=(string)dr["T"];
      string n=(string)dr["N"];
      string v=(string)dr["V"];

      // Full type names are compared, so a row written by a subclass can't be loaded into a
      // base-class instance or the other way round.
      if (t!=GetType().ToString()) {
        Log.Critical(string.Format(
          "Type mismatch between loaded object type \"{0}\" and actual object type \"{1}\" for object with data table ID {2}",
          t,GetType().ToString(), id
        ));
        return false;
      }
      Name=n;
      rowIndex=rowIndex+1; // set this here as a call FromString might itself call FromDataTable recursively by calling FromDataTable through a child object.
      if (!FromSerializationString(v)) {
        Log.Critical(string.Format("Could not initialize object of type \"{0}\" (data table ID {1}) from string \"{2}\"",GetType().ToString(),id,v));
        return false;
      }

      // Remove before Add, so a repeated ID replaces the earlier entry instead of making
      // Hashtable.Add throw.
      VFReference.LoadedObjectsHashTable.Remove(id);
      VFReference.LoadedObjectsHashTable.Add(id,this);
      return true;
    }
    /// <summary>
    /// loadedID stays -1 when the stream is already at its end, which counts as success with
    /// nothing read.
    /// </summary>
    public virtual bool FromBinaryReader(BinaryReader binaryReader, out long loadedID) {      
      loadedID=-1;
      try {
        if (binaryReader.BaseStream.Position>=binaryReader.BaseStream.Length) return true;
        loadedID=binaryReader.ReadInt64();        
        long parentID=binaryReader.ReadInt64();
        int typeID=binaryReader.ReadInt32();
        string name=binaryReader.ReadString();

        // The stored type ID must equal the one subscribed for this type, both being -1 when
        // unsubscribed; the only other pair accepted is a stored 9 read into a type subscribed as
        // 18.
        object oTypeID = TypeIDHashTable[GetType().ToString()];
        if (oTypeID==null) oTypeID=-1;            
        if (typeID!=(int) oTypeID) {
          if ((int) oTypeID != 18 || typeID != 9)
          {
            Log.Critical("Type mismatch between loaded object type and actual object type");
            return false;
          }
        }
        Name=name;

        if (!FromBinary(binaryReader)) {
          Log.Critical("Could not initialize object from binary reader");
          return false;
        }

        // The entry is keyed by the ID read from the stream, not by this object's own
        // UniqueRuntimeID, and replaces any earlier entry with that ID.
        VFReference.LoadedObjectsHashTable.Remove(loadedID);
        VFReference.LoadedObjectsHashTable.Add(loadedID,this);
      }
      catch (Exception ex) {
        Log.Critical(ex);
        Log.Critical("Could not load object content from binary reader");
        return false;
      }
      return true;
    }
    
    #region save property content parameter
    private bool m_SaveProperty;
    /// <summary>
    /// Defaults to false.
    /// </summary>
    public virtual bool SaveProperty {
      get {
        return m_SaveProperty;
      }
      set {
        m_SaveProperty=value;
      }
    }
    #endregion

    #endregion
    #region string serialization
    /// <summary>
    /// Serializes the object to a string (default = ToString implementation) For complex object serialization functions this method must be overriden
    /// </summary>
    /// <returns></returns>
    public virtual string ToSerializationString() {
      // By default identical to the value written by AppendTo(DataTable), so
      // FromSerializationString can parse it back.
      return ToString();
    }
    /// <summary>
    /// FromDataTable calls this with the V column; by default the whole string becomes the Name
    /// through FromString.
    /// </summary>
    public virtual bool FromSerializationString(string str) {
      return FromString(str);      
    }
    #endregion
    #endregion
    #endregion
  }
}
