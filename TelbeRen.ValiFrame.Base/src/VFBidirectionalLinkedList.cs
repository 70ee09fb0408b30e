/*
 * Object list that sets itself as Parent on each VFLinkableListItem that enters through Add,
 * Insert or the index setter, so linked items can reach their owning list; other objects are
 * stored unchanged.
 */
namespace TelbeRen.ValiFrame.Base
{
    public class VFBidirectionalLinkedList : VFObjectList
    {
		public VFBidirectionalLinkedList(string name)
			: base(name)
		{
		}

        #region public

        public override int Add(object item)
        {
            VFLinkableListItem linkableitem = item as VFLinkableListItem;
            if (linkableitem != null)
            {
                linkableitem.Parent = this;
            }
            return base.Add(item);
        }

        public override object this[int index]
        {
            get
            {
                return ObjectList[index];
            }
            set
            {
                // Parent is set after the assignment, on the object read back from that slot; a
                // plain object stored here gets no Parent.
                ObjectList[index] = value;
                VFLinkableListItem linkableitem = ObjectList[index] as VFLinkableListItem;
                if (linkableitem != null)
                {
                    linkableitem.Parent = this;
                }
            }
        }

        public override void Insert(int index, object item)
        {

            VFLinkableListItem itemLinkable = item as VFLinkableListItem;
            if (itemLinkable != null)
            {
                itemLinkable.Parent = this;
            }
            ObjectList.Insert(index, item);
        }

		#endregion
	}

}
