using System;
using System.IO;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Runtime.Serialization;

namespace TelbeRen.ValiFrame.Base
{
	/// <summary>
	/// Diese Klasse ist in der Lage eine Liste von IVFObjects anzunehmen. Sie kapselt die 
	/// Liste benutzerdefiniert und stellt damit auch anderen VFObjects eine einheitliche Schnittstelle 
	/// zur Verfügung.
	/// </summary>
	[Serializable]
	public class VFObjectList: 
		VFLinkableListItem, 
		IVFRange,
		IList,
		ISerializable
	{
		/// <summary>
		/// Writes only the child list and the create delegate; name, storage mode, allowed types
		/// and the unique-name flag are not part of this payload.
		/// </summary>
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("ObjectList", m_objectList);
			info.AddValue("CreateItem", m_createItem);
		}
		/// <summary>
		/// Static declaration to enable loading parameters from 
		/// SQLServer data tables without having subscribing 
		/// types explicitly
		/// </summary>
		private static bool m_firstObjectList = true;

		/// <summary>
		/// Delegate für create items dependent on their tpye name
		/// </summary>
		/// <param name="name">Name des neuen items</param>
		public delegate VFObject CreateItemDelegate(string name);

		/// <summary>
		/// Storage type for ListStorage
		/// </summary>
		private ListStorageModeType m_listStorageMode;
		/// <summary>
		/// Methode um IVFObjects der Liste hinzuzufügen.
		/// </summary>
		/// <param name="item"> Objekt, das zu den Sortierdaten hinzugefügt werden soll </param>
		/// <returns> Index des hinzugefügten Objekts </returns>
		public virtual int Add( object item )
		{
			// Type and name checks run before the item is stored, so a rejected item leaves the
			// list unchanged.
			CheckItem( item, -1 );
			return m_objectList.Add( item );
		}

		/// <summary>
		/// Returns the index of the last added item, or -1 for null or an empty array. If an item
		/// is rejected, the items before it stay in the list.
		/// </summary>
		public virtual int AddRange( object[] items )
		{
			if( items == null ) return -1;

			int index = -1;
			for( int i = 0; i < items.Length; i++ )
			{
				index = Add( items[ i ] );
			}
			return index;
		}

		public virtual int Add(VFObject item, string description )
		{
			// Sets the description before the checks run, so a rejected item still keeps the new
			// description.
			item.Description = description;
			return Add( item );
		}
		/// <summary>
		/// Löscht alle Listenobjekte
		/// </summary>
		public virtual void Clear()
		{
			m_objectList.Clear();
		}

		 /// <summary>
		/// Prüft ob das angegebene IVFObject in der Liste enthalten ist.
		/// </summary>
		/// <param name="obj"> Objekt das auf enthalten sein in Liste geprüft werden soll </param>
		/// <returns> True wenn Objekt enthalten ist. </returns>
		public bool Contains( object obj )
		{
			return m_objectList.Contains( obj );
		}


		/// <summary>
		/// checks if object is somewhere in tree like during Reference check
		/// </summary>
		public bool ContainsRecursive(object obj)
		{
			// Checks this level first, then descends only into children that are themselves object
			// lists.
			if( Contains(obj) ) return true;

			foreach(object listItem in this)
			{
				VFObjectList list = listItem as VFObjectList;
				if(list != null)
				{
					if(list.ContainsRecursive(obj)) return true;
				}
			}
			return false;
		}

		
		/// <summary>
		/// Prüft ob die Liste ein Element des Typs enthält.
		/// </summary>
		/// <param name="type"> Typ der geprüft werden soll </param>
		/// <returns> True wenn die Liste einen IVFObject enthält vom Typ type </returns>
		public bool ContainsType( System.Type type )
		{
			foreach(object obj in this)
			{
				if( obj != null && type.IsInstanceOfType( obj ) ) return true;
			}
			return false;
		}

		/// <summary>
		/// Prüft ob die Liste ein Element des Typs enthält oder in Childlist enthalten ist
		/// </summary>
		/// <param name="type"> Typ der geprüft werden soll </param>
		/// <returns> True wenn die Liste einen IVFObject enthält vom Typ type </returns>
		public bool ContainsTypeRecursive( System.Type type )
		{
			if( ContainsType( type ) ) return true;
			foreach(object listItem in this)
			{
				VFObjectList list = listItem as VFObjectList;
				if(list != null)
				{
					if(list.ContainsTypeRecursive(type)) return true;
				}
			}
			return false;
		}

		
		/// <summary>
		/// Ermittelt Index eines bestimmmten IVFObjects die in der Liste enhalten ist. 
		/// Wenn das angegebene IVFObject nicht Element der Liste ist wird -1 zurückgegeben.
		/// </summary>
		/// <param name="item"> Das zu prüfende Objekt </param>
		/// <returns> Bei Erfolg Index bei Mißerfolg -1 </returns>
		public int IndexOf( object item )
		{
			return m_objectList.IndexOf( item );
		}

		/// <summary>
		/// Fügt ein IVFObject in die Liste an angegebener Stelle ein.
		/// </summary>
		/// <param name="item"> Hier einzufügedes IVFObject </param>
		public virtual void Insert( int index, object item )
		{
			// Passes -1 as the index, so the name check compares against every existing item.
			CheckItem( item, -1 );
			m_objectList.Insert( index, item );
		}
		/// <summary>
		/// Entfernt ein angegebenes IVFObject aus der Liste.
		/// </summary>
		/// <param name="item"> zu entfernendes Objekt </param>
		public void Remove( object item ){
			m_objectList.Remove( item );}

		/// <summary>
		/// Entfernt aus der Liste das IVFObject an der angegebenen Stelle
		/// </summary>
		/// <param name="index"> Stelle von der das Objekt zu entfernen ist </param>
		public void RemoveAt( int index ){
			m_objectList.RemoveAt( index ); }

		/// <summary>
		/// Erlaubte Objekt Typen, die zur Liste hinzugefügt werden dürfen. 
		/// Die Liste gibt eine Warnung aus, wenn ein unerwartetes Objekt 
		/// hinzugefügt wird.
		/// </summary>
		public ArrayList AllowedObjectTypes
		{
			get
			{
				return m_allowedObjectTypes;
			}
		}

		#region member variables
		/// <summary>
		/// Erlaubte Objekt Typen, die zur Liste hinzugefügt werden dürfen. 
		/// Die Liste gibt eine Warnung aus, wenn ein unerwartetes Objekt 
		/// hinzugefügt wird.
		/// </summary>
		private ArrayList m_allowedObjectTypes = new ArrayList();

		/// <summary>
		/// zu bearbeitende Liste
		/// </summary>
		private ArrayList m_objectList = new ArrayList();
		/// <summary>
		/// index of current item while stepping through the list
		/// </summary>
		int m_currentIndex;

		/// <summary>
		/// enforces unique names if set to true
		/// </summary>
		private bool m_uniqueItemNames = true;

		/// <summary>
		/// delegate per create item for certain property list types
		/// </summary>
		private CreateItemDelegate m_createItem;

		#endregion

		/// <summary>
		/// Erzeugt eine leere Objektliste.
		/// </summary>
		public VFObjectList() 
		{
			// jede Objektliste sollte die Konvertierung von dab in VFObject erlauben
			if(m_firstObjectList)
			{
				// The flag is static, so type subscription runs once per process, for whichever
				// list is built first.
				m_firstObjectList = false;
				SubscribeTypes();
			}
		}

		/// <summary>
		/// Konstruktor wird zur Deserialzation benötigt
		/// </summary>
		public VFObjectList(SerializationInfo info, StreamingContext context)
		{
			// Reads back exactly the two values written by GetObjectData, so their keys must stay
			// in step.
			m_objectList = (ArrayList)info.GetValue("ObjectList", m_objectList.GetType());
			CreateItem = (CreateItemDelegate)info.GetValue("CreateItem", typeof(CreateItemDelegate));
		}
		/// <summary>
		/// Creates an empty list object
		/// </summary>
		/// <param name="name">name of list</param>
		public VFObjectList(string name):base( name )
		{
			// jede Objektliste sollte die Konvertierung von dab in VFObject erlauben
			if(m_firstObjectList)
			{
				m_firstObjectList = false;
				SubscribeTypes();
			}
		}

		/// <summary>
		/// same as Clone, but copies into the given object
		/// </summary>
		/// <param name="obj">object to copy to</param>
		public override void CopyTo(VFObject obj)
		{
			base.CopyTo(obj);

			VFObjectList copy = (VFObjectList)obj;

			// With equal counts the children are copied by position. This assumes both lists hold
			// matching items in the same order.
			if(copy.Count == this.Count)
			{
				for(int i = 0; i < this.Count; i++)
				{
					// References are skipped so that the copy keeps pointing at its own targets.
					if(!(this[i] is VFReference))
					{
						((VFObject)this[i]).CopyTo((VFObject)copy[i]);
					}
				}
				return;
			}
			
			// VFObjectLists, whose count are different, would fail if not treated like this
			if(!copy.FromDataSet(this.ToDataSet()))
			{
				Log.Critical("Object list copy for list \"" + Name + "\" via dataset failed");
			}
			
			for(int i = 0; i < this.Count; i++)
			{
				if(!(this[i] is VFReference))
				{
					((VFObject)this[i]).CopyTo((VFObject)copy[i]);
				}
			}
		}
		/// <summary>
		/// Liste der Bausteine.
		/// </summary>
		protected ArrayList ObjectList
		{
			get{ return m_objectList; }
		}

		/// <summary>
		/// calls Sort() on ObjectList
		/// </summary>
		public void Sort()
		{
			ObjectList.Sort();
		}

		/// <summary>
		/// storage mode of lists
		/// </summary>
		public ListStorageModeType ListStorageMode
		{
			get
			{
				return m_listStorageMode;
			}
			set
			{
				m_listStorageMode = value;
			}
		}
		#region IEnumerable Member
		/// <summary>
		/// Enumerator der Liste wird geliefert
		/// </summary>
		/// <returns> Enumerator </returns>
		public IEnumerator GetEnumerator(){ 
			return ObjectList.GetEnumerator();
		}
		#endregion

		#region ICollection Member

		
		/// <summary>
		/// Anzahl der Objekte in der Liste
		/// </summary>
		public int Count{
			get{ return ObjectList.Count; }
		}

		/// <summary>
		/// Macht Liste synchronisiert.
		/// </summary>
		public bool IsSynchronized{
			get{ return ObjectList.IsSynchronized; }
			set
			{
				// Replaces the inner list with a wrapper or a plain copy. Other holders of the old
				// inner list, such as running enumerators, do not see this change.
				if( value ) m_objectList = ArrayList.Synchronized( ObjectList );
				else m_objectList = new ArrayList( ObjectList );
			}
		}

		/// <summary>
		/// Liefert SyncRoot der Liste.
		/// </summary>
		public object SyncRoot{
			get{ return ObjectList.SyncRoot; }
		}

		/// <summary>
		/// Kopiert die komplette Liste in das angegebene Feld
		/// </summary>
		/// <param name="objectList"> Zielarray </param>
		/// <param name="index"> Index ab dem kopiert wird  </param>
		public void CopyTo( Array objectList, int index ){
			ObjectList.CopyTo( objectList, index ); }
		#endregion

		#region IList Member
		/// <summary>
		/// Ist die Liste fix?
		/// </summary>
		public bool IsFixedSize{
			get{ return ObjectList.IsFixedSize; }
			set
			{
				// Passing false makes a new, resizable copy of the current items.
				if( value ) m_objectList = ArrayList.FixedSize( ObjectList );
				else m_objectList = new ArrayList( ObjectList );
			}
		}

		/// <summary>
		/// Ist Liste nur lesesbar?
		/// </summary>
		public bool IsReadOnly{
			get{ return ObjectList.IsReadOnly; }
			set
			{
				if( value ) m_objectList = ArrayList.ReadOnly( ObjectList );
				else m_objectList = new ArrayList( ObjectList );
			}
		}

		/// <summary>
		/// Setzen oder holen eines Objektes an der angegebenen Stelle.
		/// </summary>
		public virtual object this[ int index ]
		{
			get{ return ObjectList[ index ]; }
			set
			{
				CheckItem( value, index );
				ObjectList[ index ] = value;
			}
		}

		/// <summary>
		/// An index of -1 means a new item. An index of 0 or more means a replacement at that slot,
		/// so the item already in that slot is left out of the name comparison.
		/// </summary>
		private void CheckItem( object item, int index )
		{
			// Null items skip both the type check and the name check and are always accepted.
			if( item == null ) return;

			// An empty AllowedObjectTypes means any type is allowed. A type match also accepts
			// derived types.
			if( AllowedObjectTypes.Count > 0 )
			{
				bool bAllowed = false;
				foreach( Type t in AllowedObjectTypes )
				{
					if( t.IsInstanceOfType( item ) ) bAllowed = true;
				}
				if( !bAllowed ) throw new ApplicationException( String.Format( "Add for objects of {0} type to object lists of {1} type not allowed.", item.GetType(), this.GetType() ) );
			}

			// Testen ob Name frei ist
			if(UniqueItemNames)
			{
				if( item is VFObject )
				{
					VFObject obj = (VFObject)item;
					foreach( object listItem in this )
					{
						VFObject listObj = listItem as VFObject;
						if( listObj != null )
						{
							bool isNameAlreadyGiven = false;
							if( index >= 0 )
							{
								// The position is found with IndexOf, which returns the first
								// equal item. If the same object sits in two slots, the second
								// slot is compared by name like any other item.
								if( IndexOf( listItem ) != index && listObj.Name == obj.Name ) isNameAlreadyGiven = true;
							}
							else if( listObj.Name == obj.Name ) isNameAlreadyGiven = true;

							if( isNameAlreadyGiven ) throw new ApplicationException( String.Format( "{0} object name \"{1}\" is not unique in the {2} object list.", obj.GetType(), obj.Name, this.GetType() ) );
						}
					}
				}
			}
		}

		

		/// <summary>
		/// enforces unique object names within the child objects an object list. Also used to test object names on loading. 
		/// Also applied, if trying to build a list, which does not enforce names, by using its type as ID
		/// </summary>
		public bool UniqueItemNames
		{
			get{return m_uniqueItemNames;}
			set{m_uniqueItemNames = value;}
		}

		#endregion

		public override void AppendTo( DataTable dataTable, long parentID )
		{
			if(dataTable == null) Log.Critical("Data table reference is null");

			base.AppendTo( dataTable, parentID );
			foreach(object obj in this)
			{
				VFObject vfObj = obj as VFObject;
				if(vfObj != null)
				{
					bool saveObj = true;
					// In ExternalProperties mode, only children flagged SaveProperty or named
					// "Properties" are written.
					if( this.ListStorageMode == ListStorageModeType.ExternalProperties && !vfObj.SaveProperty && vfObj.Name != "Properties" ) saveObj = false;

					// Children use this list's runtime ID as their parent ID. The loaders read
					// rows until they reach a different parent ID.
					if( saveObj ) vfObj.AppendTo( dataTable, this.UniqueRuntimeID );
				}
			}
		}

		public override void AppendTo( BinaryWriter binaryWriter, long parentID )
		{
			base.AppendTo( binaryWriter, parentID );
			foreach(object obj in this)
			{
				VFObject vfObj = obj as VFObject;
				if(vfObj != null)
				{
					bool saveObj = true;
					if( this.ListStorageMode == ListStorageModeType.ExternalProperties && !vfObj.SaveProperty && vfObj.Name != "Properties" ) saveObj = false;

					if( saveObj ) vfObj.AppendTo( binaryWriter, this.UniqueRuntimeID );
				}
			}
		}

		public override bool FromDataTable( DataTable dataTable, ref int index )
		{
			// Reaching the end of the table counts as success and leaves the list unchanged.
			if(index >= dataTable.Rows.Count) return true;

			DataRow row = dataTable.Rows[index];
			long myID = Convert.ToInt64(row["ID"].ToString());

			if(!base.FromDataTable( dataTable, ref index ))
			{
				Log.Critical( String.Format( "Could not load list of type \"{0}\" with ID {1} from data table", this.GetType().ToString(), myID ) );
				return false;
			}

			// go through all child objects
			while(index < dataTable.Rows.Count)
			{
				row = dataTable.Rows[index];
				long parentID = Convert.ToInt64(row["PID"].ToString());
				if(parentID != myID) break;

				long objID = Convert.ToInt64(row["ID"].ToString());
				string objType = (string)row["T"];
				string objName = (string)row["N"];

				// find the object that corresponds to the current child object of the data structure
				VFObject childObject = null;
				// Existing children are matched by name first, so loading fills in predefined
				// items instead of adding duplicates.
				foreach( object listItem in this)
				{
					VFObject vfObj = listItem as VFObject;
					if(vfObj != null)
					{
						if(vfObj.Name == objName)
						{
							childObject = vfObj;
							break;
						}
					}
				}

				// search in the loaded references table
				if(childObject == null)
				{
					// An object already loaded by ID is added as a shared instance, not created
					// again.
					childObject = VFReference.LoadedObjectsHashTable[ objID ] as VFObject;
					if( childObject != null ) Add( childObject );
				}
				
				// create the corresponding object using the CreateItem() method
				if(childObject == null)
				{
					childObject = CreateObject( objName, objType );
					// Add may throw if the type is not allowed or the name is taken.
					if( childObject != null ) Add( childObject );
				}

				if(childObject != null)
				{
					// now call FromDataTable of the child object
					if(!childObject.FromDataTable(dataTable, ref index))
					{
						Log.Critical( String.Format( "Could not load child object \"{0}\" (data table ID {1}) from data table", objName, objID ) );
					}
				}
				else
				{
					// wenn kein vfObj gefunden wurde, wird kein Fehler gemeldet und die Objekte werden übersopringen
					// index auf naechsten Balg setzen
					index++;
				}
			}

			return true;
		}

		/// <summary>
		/// Create object from typename
		/// </summary>
		/// <param name="name">object name</param>
		/// <param name="typeName">object type name</param>
		/// <returns>created object</returns>
		private VFObject CreateObject(string name, string typeName)
		{
			// Type names are compared against Type.ToString, the full name. CreateItem is only a
			// fallback when no built-in type matches, and it receives only the name.
			VFObject childObject = null;
			if( typeName == typeof(VFBoolean ) .ToString()) childObject = new VFBoolean(name, false );
			else if( typeName == typeof(VFByte ) .ToString()) childObject = new VFByte(name, (byte)0, "");
			else if( typeName == typeof(VFInteger ) .ToString()) childObject = new VFInteger(name, 0);
			else if( typeName == typeof(VFLongInteger ) .ToString()) childObject = new VFLongInteger(name, (long)0);
			else if( typeName == typeof(VFNumber ) .ToString()) childObject = new VFNumber(name, 0);
			else if( typeName == typeof(VFValue ) .ToString()) childObject = new VFValue(name, 0, UnitType.NoUnit);
			else if( typeName == typeof(VFValueArray1D ) .ToString()) childObject = new VFValueArray1D(name, UnitType.NoUnit);
			else if( typeName == typeof(VFUncertainValue ) .ToString()) childObject = new VFUncertainValue(name, 0.0, 0.0, UnitType.NoUnit);
			else if( typeName == typeof(VFString ) .ToString()) childObject = new VFString(name, "");
			else if( typeName == typeof(VFFolderPath) .ToString()) childObject = new VFFolderPath(name, "", "");
			else if( typeName == typeof(VFFilePath) .ToString()) childObject = new VFFilePath(name, "", "", "", "");
			else if( typeName == typeof(VFSelectableString) .ToString()) childObject = VFSelectableString.CreateDefault(name);
			else if( typeName == typeof(VFObject ) .ToString()) childObject = new VFObject(name);
			else if( typeName == typeof(VFLinkableListItem ) .ToString()) childObject = new VFLinkableListItem(name);
			else if( typeName == typeof(VFObjectList ) .ToString()) childObject = new VFObjectList(name);
			else if( typeName == typeof(VFObjectListForPropertyGrid) .ToString()) childObject = new VFObjectListForPropertyGrid(name);
			else if( typeName == typeof(VFBidirectionalLinkedList) .ToString()) childObject = new VFBidirectionalLinkedList(name);
			else if( typeName == typeof(VFRange ) .ToString()) childObject = new VFRange(name);
			else if( typeName == typeof(VFColor ) .ToString()) {childObject = new VFColor(System.Drawing.Color.Black); childObject.Name = name;}
			else if( typeName == typeof(VFScale ) .ToString()) {childObject = new VFScale(ScaleType.Linear); childObject.Name = name;}
			else if( typeName == typeof(VFRectangle ) .ToString()) childObject = new VFRectangle(name, new System.Drawing.Rectangle(0,0,1,1));
			else if( typeName == typeof(VFReference ) .ToString()) {childObject = new VFReference(name, null );}
			else if( typeName == typeof(VFDateTime ) .ToString()) {childObject = new VFDateTime(name, System.DateTime.Now);}
			else if( typeName == typeof(VFTimeSpan ) .ToString()) {childObject = new VFTimeSpan(name, new TimeSpan(1));}
			else if( typeName == typeof(VFStringArray1D) .ToString()) {childObject = new VFStringArray1D(name);}
			else if( typeName == typeof(VFGenericEnum) .ToString()) {childObject = new VFGenericEnum(name, "", "");}
			else if( typeName == typeof(VFGenericList) .ToString()) {childObject = new VFGenericList(name, "", "");}
			else if( typeName == typeof(VFNumberArray2D) .ToString()) {childObject = new VFNumberArray2D(name);}
			else if( typeName == typeof(VFNumberArray1D) .ToString()) {childObject = new VFNumberArray1D(name);}
			else if(CreateItem != null) childObject = CreateItem(name);
			return childObject;
		}

		#region subscribe types
		/// <summary>
		/// Subscribe types for conversion of data tables belonging to embedded VFObjects.
		/// Each class having an implicit conversion from and to VFObject, that is represented by an 
		/// operator method that has VFObject as its input and/ or output parameter has to subscribe itself
		/// </summary>
		private void SubscribeTypes()
		{
			// VFParameters. A totally abstract Parameter has no operator>>(VFObject, VarType) as long as VarType is unknown
			SubscribeType( 0, typeof(VFBoolean ) .ToString());
			SubscribeType( 1, typeof(VFInteger ) .ToString());
			SubscribeType( 2, typeof(VFLongInteger ) .ToString());
			SubscribeType( 3, typeof(VFNumber ) .ToString());
			SubscribeType( 4, typeof(VFValue ) .ToString());
			SubscribeType( 5, typeof(VFUncertainValue ) .ToString());
			SubscribeType( 6, typeof(VFString ) .ToString());


			// VFObject
			SubscribeType( 7, typeof(VFObject ) .ToString());
			SubscribeType( 8, typeof(VFLinkableListItem ) .ToString());
			SubscribeType( 9, typeof(VFObjectList ) .ToString());
			SubscribeType( 10, typeof(VFBidirectionalLinkedList ) .ToString());
			SubscribeType( 11, typeof(VFRange ) .ToString());
			SubscribeType( 12, typeof(VFColor ) .ToString());
			SubscribeType( 13, typeof(VFScale ) .ToString());
			SubscribeType( 14, typeof(VFRectangle ) .ToString());
			SubscribeType( 15, typeof(VFReference) .ToString());
			SubscribeType( 16, typeof(VFDateTime) .ToString());
			SubscribeType( 17, typeof(VFTimeSpan) .ToString());
			SubscribeType( 18, typeof(VFObjectListForPropertyGrid) .ToString());
			SubscribeType( 19, typeof(VFGenericEnum) .ToString());
			SubscribeType( 20, typeof(VFGenericList) .ToString());
			SubscribeType( 21, typeof(VFFolderPath) .ToString());
			SubscribeType( 22, typeof(VFFilePath) .ToString());
		}
		#endregion
		#region IVFObjectBase Member


		/// <summary>
		/// Left empty on purpose. The children write their own records through AppendTo.
		/// </summary>
		public override void ToBinary( BinaryWriter binaryWriter )
		{
			// is empty, instead child elements are saved
		}
		/// <summary>
		/// from binary, but returns true if done, so same function can be used for containers 
		/// and single items
		/// </summary>
		public override bool FromBinary( BinaryReader binaryReader )
		{
			return true;
		}

		/// <summary>
		/// Reads the list's own record, then child records, as long as their parent ID equals this
		/// list's ID. Each child is then re-read from its record start by its own loader.
		/// </summary>
		public override bool FromBinaryReader(BinaryReader binaryReader, out long loadedID)
		{
			loadedID = -1;

			try
			{
				// only load objects from stream position
				if(binaryReader.BaseStream.Position >= binaryReader.BaseStream.Length ) return true;

				// create list objet itself
				long myID;
				if(!base.FromBinaryReader(binaryReader, out myID))
				{
					// loadedID is still -1 here, because the ID read by the base call is only
					// stored after it succeeds.
					Log.Critical( String.Format( "Could not load list of type \"{0}\" with ID {1} from data table", this.GetType().ToString(), loadedID ) );
					return false;
				}

				// remember ID of completely loaded and instance created list (parent item ID for sub items) 
				loadedID = myID;

				long beginChildObjectPos;
				while(true)
				{
					// only load objects from stream position
					if(binaryReader.BaseStream.Position >= binaryReader.BaseStream.Length ) return true;

					// remember begin of child object entry
					beginChildObjectPos = binaryReader.BaseStream.Position;

					// read high level information
					long objectID = binaryReader.ReadInt64();
					long parentID = binaryReader.ReadInt64();
					// A record with another parent ends this list. The stream is rewound below so
					// the caller can read that record again.
					if( parentID != myID ) break;
					int typeID = binaryReader.ReadInt32();
					string objectName = binaryReader.ReadString();
					
					// find out if there is already a child with the specified ID in the list
					VFObject childObject = null;
					foreach( object listItem in this)
					{
						VFObject childObj = listItem as VFObject;
						if(childObj != null)
						{
							if(childObj.Name == objectName)
							{
								childObject = childObj;
								break;
							}
						}
					}

					// search in the loaded references table
					if(childObject == null)
					{
						childObject = VFReference.LoadedObjectsHashTable[ objectID ] as VFObject;
						if( childObject != null ) Add( childObject );
					}

					// create the corresponding object using the CreateItem() method
					if(childObject == null)
					{
						// get type name from type ID
						string type = VFObject.TypeNameHashTable[ typeID ] as string;
						// An unknown type ID cancels loading of the rest of the list.
						if( type == null ) 
						{
							Log.Critical( String.Format( "Cannot create a child object with type ID {0}", typeID ) );
							return false;
						}

						// instance the correct VFObject type for type name
						childObject = this.CreateObject(objectName, type);
						if( childObject != null ) 
							Add( childObject );
						else{
							Log.Warning( String.Format( "Could not create a child object of type \"{0}\" for the object list \"{1}\" (data table ID {2}) which corresponds to the loaded child data \"{3}\" (data table ID {4})",
								type, this.Name, loadedID, objectName, objectID ) );
						}
					}

					// call FromBinaryReader on child
					if(childObject != null)
					{
						// Rewinds to the start of the record, because the child's loader reads its
						// own header.
						binaryReader.BaseStream.Position = beginChildObjectPos;
						long childLoadedID;
						if(!childObject.FromBinaryReader(binaryReader, out childLoadedID))
						{
							Log.Critical( String.Format( "Could not load child object \"{0}\" (data table ID {1}) from data table", objectName, objectID ) );
						}
					}
					else
					{
						Log.Warning( String.Format( "There is either no object in the object list \"{0}\" (data table ID {1}) which corresponds to the loaded child data \"{2}\" (data table ID {3}) or this object could not be created",
							this.Name, loadedID, objectName, objectID ) );
					}
				}
				// Only reached by the break. Leaves the stream at the start of the record that
				// belongs to the parent.
				binaryReader.BaseStream.Position = beginChildObjectPos;
			}
			catch(Exception e)
			{
				Log.Critical(e);
				Log.Critical( "Could not import object list " + this.Name + " from binary reader");		
				return false;
			}

			return true;
		}

		/// <summary>
		/// Kopiert die Listenobjekte in ein Array
		/// </summary>
		/// <returns></returns>
		public VFObject[] ToArray()
		{
			// CopyTo throws if an item is not a VFObject, for example a null or a foreign type.
			VFObject[] array = new VFObject[this.Count];
			this.CopyTo( array, 0 );
			return array;
		}

		#endregion

		#region IVFObjectLists Member


		/// <summary>
		/// Übergibt ersten Schritt. Gibt auch zurück ob das liefern möglich war.
		/// </summary>
		/// <param name="step"> Rückgabewert </param>
		/// <returns> True falls ein Bausteint zurückgegeben wurde, 
		/// bei false wurde nichts zurückgegeben. </returns>
		public bool GetFirst( out object step )
		{
			step = null;
			if( Count == 0 ) return false;

			CurrentIndex = 0;
			step = this[ CurrentIndex ];
			return true;
		}

		/// <summary>
		/// Übergibt nächsten Schritt. Gibt auch zurück ob noch ein Schritt vorhanden ist.
		/// </summary>
		/// <param name="step"> Rückgabewert </param>
		/// <returns> True falls ein Schritt zurückgegeben wurde, 
		/// bei False wurde der letzte Schritt schon zurückgegeben. </returns>
		public bool GetNext( out object step )
		{
			step = null;

			// CurrentIndex stops at Count, so calling this again past the end keeps returning
			// false and does not wrap around.
			CurrentIndex++;
			if( !CheckIndex( CurrentIndex ) ) return false;
			step = this[ CurrentIndex ];
			return true;
		}

		/// <summary>
		/// Liefert letzten Schritt.
		/// </summary>
		/// <param name="step"> Rückgabewert </param>
		/// <returns> True falls Liste nicht leer. </returns>
		public bool GetLast( out object step )
		{
			step = null;
			if( Count == 0 ) return false;

			CurrentIndex = Count - 1;
			step = this[ CurrentIndex ];
			return true;
		}

		/// <summary>
		/// Liefert vorherigen Schritt.
		/// </summary>
		/// <param name="step"> Rückgabewert </param>
		/// <returns> True wenn vorheriger Schritt ein gültiger Schritt ist. </returns>
		public bool GetPrevious( out object step )
		{
			step = null;
			CurrentIndex--;
			if( !CheckIndex( CurrentIndex ) ) return false;
			step = this[ CurrentIndex ];
			return true;
		}

		/// <summary>
		/// Sucht ein Objekt der Liste anhand des Namens.
		/// </summary>
		/// <param name="name">Name of property</param>
		/// <returns>property if found, null if not found</returns>
		public VFObject GetProperty( string name )
		{
			// The foreach casts every item to VFObject, so any other item type throws here.
			foreach( VFObject obj in this )
			{
				if( obj.Name == name ) return obj;
			}
			return null;
		}
		#endregion     

		#region Indexverwaltung
		/// <summary>
		/// Current index of step enumerator
		/// </summary>
		public int CurrentIndex
		{
			set
			{
				// Clamped to the range -1 to Count, so the next GetNext or GetPrevious step can
				// return to valid items. Example: with Count 3, a value of 5 becomes 3.
				if( value < -1 ) m_currentIndex = -1;
				else if( value > Count ) m_currentIndex = Count;
				else m_currentIndex = value;
			}
			get{ return m_currentIndex; }
		}

		/// <summary>
		/// Check if step index is valid.
		/// </summary>
		/// <param name="index"> index to check </param>
		/// <returns> Index OK or not? </returns>
		protected bool CheckIndex( int index )
		{
			if( index < 0 || index >= Count ) return false;
			return true;
		}

		#endregion

		/// <summary>
		/// delegate for creating objects of types not known to the list.
		/// </summary>
		public CreateItemDelegate CreateItem
		{
			get{return m_createItem;}
			set{m_createItem = value;}
		}

	}
}
