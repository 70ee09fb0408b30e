/*
 * Loads a component assembly from disk and instantiates its instance-creator type as a
 * VFComponent. TryLoad and Load both go through LoadInternal and differ only in that Load logs the
 * exception. Both return false with a null component on any failure.
 */
using System;
using System.IO;
using System.Reflection;

namespace TelbeRen.ValiFrame.Base
{
    public class VFComponentLoader : VFObject
    {
        public VFComponentLoader()
        {
            Name = "Component Loader";
        }

        private static string m_DllFolder;
        public static string DllFolder
        {
            get
            {
                // Static and shared by all loaders. It is resolved lazily to the executing
                // assembly's folder, and assigning null makes the next read resolve it again.
                if (m_DllFolder == null)
                {
                    m_DllFolder = VFUtilities.GetExecutingAssemblyDirectory();
                }
                return m_DllFolder;
            }

            set
            {
                m_DllFolder = value;
            }
        }

        public bool TryLoad(string name, out VFComponent component)
        {
            try
            {
                component = LoadInternal(name);
            }
            catch (Exception)
            {
                component = null;
                return false;
            }
            return true;
        }

        public bool Load(string name, out VFComponent component)
        {
            try
            {
                component = LoadInternal(name);
            }
            catch (Exception ex)
            {
                component = null;

                // Log exception
                Log.Critical(ex);
                return false;
            }
            return true;
        }

        private VFComponent LoadInternal(string name)
        {
            // Only a backslash marks a path; a bare file name such as "Comp.dll" is placed under
            // DllFolder.
            if (!name.Contains("\\"))
            {
                // Create full path if relative path is given
                name = Path.Combine(DllFolder, name);
            }

            Log.Internal("Load assembly from: " + name);

            Assembly a;
            a = Assembly.LoadFrom(name);

            Type[] typelist = a.GetTypes();

            Type genericClassType = null;

            foreach (Type type in typelist)
            {
                // Matches any type whose full name contains "VFInstanceCreator"; when several
                // match, the last one in GetTypes order wins.
                if (type.ToString().IndexOf("VFInstanceCreator") > -1)
                {
                    genericClassType = type;
                }
            }
            if (genericClassType == null)
            {
                throw new ApplicationException("No instance creator found");
            }
                
            // CreateInstance uses the public parameterless constructor. A type that is not a
            // VFComponent makes the cast throw, which the callers turn into false.
            VFComponent component = (VFComponent)a.CreateInstance(genericClassType.ToString());
            if (component == null)
            {
                throw new ApplicationException(string.Format("Could not create component from {0}", genericClassType));
            }
            return component;
        }
    }

}
