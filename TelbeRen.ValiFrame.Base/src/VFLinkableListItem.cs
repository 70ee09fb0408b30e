/*
 * Item that can sit inside a VFObjectList and works out its place in the tree from a chain of
 * parent links. The parent is held through a WeakReference, so an item does not keep its list
 * alive. Each derived property walks upward recursively through Parent.
 */
using System;

namespace TelbeRen.ValiFrame.Base
{
    public class VFLinkableListItem : VFObject
    {
        public VFLinkableListItem()
        {

        }

        public VFLinkableListItem(string name)
            : base(name)
        {

        }


        private WeakReference m_parent = null;
        public VFObjectList Parent
        {
            get
            {
                // Yields null when no parent was set, when the list has been collected, or when
                // the target is not a VFObjectList.
                VFObjectList list = null;
                if (null != m_parent)
                {
                    list = m_parent.Target as VFObjectList;
                }
                return list;
            }
            set
            {
                m_parent = new WeakReference(value);
            }
        }

        public int NumberOfParentLevels
        {
            get
            {
                if (Parent != null)
                {
                    // Counts every ancestor, so an item in a list inside a root list gives 2.
                    return 1 + this.Parent.NumberOfParentLevels;
                }
                else
                {
                    return 0;
                }
            }
        }

        public int NumberOfParentLevelsWithSameType
        {
            get
            {
                if (Parent != null)
                {
                    // Stops at the first parent of a different type, so only the unbroken run of
                    // same-typed ancestors is counted.
                    if (this.GetType() == Parent.GetType())
                    {
                        return 1 + this.Parent.NumberOfParentLevelsWithSameType;
                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                {
                    return 0;
                }
            }
        }

        public string ObjectPath
        {
            get
            {
                if (Parent != null)
                {
                    // Joins names with backslashes from the root down, for example
                    // Root\Group\Item.
                    return Parent.ObjectPath + @"\" + Name;
                }
                else
                {
                    return Name;
                }
            }
        }

        public string PathWithSameType
        {
            get
            {
                if (Parent != null)
                {
                    if (Parent.GetType() == this.GetType())
                    {

                        // Uses the parent's PathWithSameType, so higher levels of other types
                        // are left out.
                        return Parent.PathWithSameType + @"\" + Name;
                    }
                    else
                    {
                        return Name;
                    }
                }
                else
                {
                    return Name;
                }
            }
        }

    }
}
