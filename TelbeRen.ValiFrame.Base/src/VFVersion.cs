using System;

namespace TelbeRen.ValiFrame.Base
{
    /// <summary>
    /// Stores software version information.
    /// </summary>
    public struct VFVersion
    {
        /// <summary>
        /// ValiFrame version separation character.
        /// </summary>
        private string VersionSeparator { get { return "."; } }
        /// <summary>
        /// ValiFrame version build type separation character.
        /// </summary>
        private string BuildTypeCommentSeparator { get { return "_"; } }
        /// <summary>
        /// Major version.
        /// </summary>
        public readonly uint Major;
        /// <summary>
        /// Minor version.
        /// </summary>
        public readonly uint Minor;
        /// <summary>
        /// Patch version.
        /// </summary>
        public readonly uint Patch;
        /// <summary>
        /// Revision version.
        /// </summary>
        public readonly uint Revision;
        /// <summary>
        /// Additional comment.
        /// </summary>
        public readonly string Comment;
        /// <summary>
        /// Build type.
        /// </summary>
        public readonly BuildTypeE BuildType;
        /// <summary>
        /// Software build date
        /// </summary>
        public readonly DateTime BuildDateTime;

        /// <summary>
        /// Initializes a new instance of the <see cref="VFVersion"/> structure.
        /// </summary>
        /// <param name="major">This is the major version.</param>
        /// <param name="minor">This is the minor version.</param>
        /// <param name="patch">This is the patch version.</param>
        /// <param name="revision">This is the revision version.</param>
        /// <param name="buildDateTime">This is the build date and time.</param>
        /// <param name="comment">Comment</param>
        public VFVersion(uint major, uint minor, uint patch, uint revision, DateTime buildDateTime,string comment):this(major,minor,patch,revision,buildDateTime,comment,BuildTypeE.Release)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VFVersion"/> structure.
        /// </summary>
        /// <param name="major">This is the major version.</param>
        /// <param name="minor">This is the minor version.</param>
        /// <param name="patch">This is the patch version.</param>
        /// <param name="revision">This is the revision version.</param>
        /// <param name="buildDateTime">This is the build date and time.</param>
        /// <param name="comment">Comment</param>
        /// <param name="buildType">This is the build type.</param>
        public VFVersion(uint major, uint minor, uint patch, uint revision, DateTime buildDateTime, string comment,BuildTypeE buildType)
        {
            // All fields are readonly, so a version is fixed once constructed.
            this.Major = major;
            this.Minor = minor;
            this.Patch = patch;
            this.Revision = revision;
            this.BuildType = buildType;
            this.Comment = comment;
            this.BuildDateTime = buildDateTime;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="VFVersion"/> class with the version string.
        /// </summary>
        /// <param name="version">This is the version string.</param>
        public VFVersion(string version)
        {
            Major = 0;
            Minor = 0;
            Patch = 0;
            Revision = 0;
            BuildType = BuildTypeE.Release;
            Comment = "";
            // A version parsed from a string is stamped with the time of parsing. In < and >, that
            // stamp breaks ties between otherwise equal numbers.
            BuildDateTime = DateTime.Now;

            string[] parts = version.Split(Convert.ToChar( VersionSeparator) );

            if (parts.Length >= 1)
            {
                uint major;
                // A non-numeric or missing number leaves that field at 0 instead of failing.
                uint.TryParse(parts[0], out major);
                Major = major;

            }
            if (parts.Length >= 2)
            {
                uint minor;
                uint.TryParse(parts[1], out minor);
                Minor = minor;
            }
            if (parts.Length >= 3)
            {
                uint patch;
                uint.TryParse(parts[2], out patch);
                Patch = patch;
            }

            if (parts.Length >= 4)
            {
                // The fourth part holds the revision, optionally followed by the build type and
                // the comment, split at "_". A comment containing "_" keeps only its first piece.
                string[] BuildTypeParts = parts[3].Split(Convert.ToChar(BuildTypeCommentSeparator));

                if (BuildTypeParts.Length >= 1)
                {
                    uint revision;
                    uint.TryParse(BuildTypeParts[0], out revision);
                    Revision = revision;
                }

                if (BuildTypeParts.Length >= 2)
                {
                    // Enum.Parse throws ArgumentException for a name that is not a BuildTypeE
                    // member, and that exception leaves the constructor.
                    if (BuildTypeParts[1].Length>0)
                        BuildType = (BuildTypeE) Enum.Parse(typeof(BuildTypeE), BuildTypeParts[1]);
                }
                if (BuildTypeParts.Length >= 3)
                {
                    if (BuildTypeParts[2].Length > 0)
                        Comment = BuildTypeParts[2];
                }
            }
        }

        /// <summary>
        /// Gets the version string of the build <see cref="VFVersion"/>.
        /// </summary>
        /// <value>The version string of the build <see cref="VFVersion"/>.</value>
        public string VersionString
        {
            get
            {
                string version = Major.ToString("0") + VersionSeparator + Minor.ToString("0") + VersionSeparator + Patch.ToString("0") + VersionSeparator + Revision.ToString("0");

                // Release is implied by its absence, so it is never written.
                if (BuildType != BuildTypeE.Release)
                {
                    version = version + BuildTypeCommentSeparator + BuildType.ToString();
                }

                // A null or whitespace comment is omitted.
                if (!String.IsNullOrWhiteSpace(Comment))
                {
                    version = version + (BuildType == BuildTypeE.Release ? BuildTypeCommentSeparator : "") + BuildTypeCommentSeparator + Comment;
                }
                return version;
            }
        }

        /// <summary>
        /// Returns a string that represents the current <see cref="VFVersion"/>.
        /// </summary>
        /// <returns>Returns a string that represents the current <see cref="VFVersion"/>.</returns>
        public override string ToString()
        {
            return VersionString;
        }

        /// <summary>
        /// Overrides the small then operator of the <see cref="VFVersion"/> structure.
        /// </summary>
        /// <param name="a"><see cref="VFVersion"/></param>
        /// <param name="b"><see cref="VFVersion"/></param>
        /// <returns>True if the a version is smaller than the b version</returns>
        public static bool operator <(VFVersion a, VFVersion b)

        {
            // Fields are compared in order: Major, Minor, Patch, Revision, then build time. The
            // first field that differs decides the result.
            if (a.Major > b.Major)
                return false;
            if (a.Major < b.Major)
                return true;
            if (a.Minor > b.Minor)
                return false;
            if (a.Minor < b.Minor)
                return true;
            if (a.Patch > b.Patch)
                return false;
            if (a.Patch < b.Patch)
                return true;
            if (a.Revision > b.Revision)
                return false;
            if (a.Revision < b.Revision)
                return true;
            if (a.BuildDateTime > b.BuildDateTime)
                return false;
            if (a.BuildDateTime < b.BuildDateTime)
                return true;
            // Equal versions give false here and in >, so neither reports a strict order.
            return false;

        }

        /// <summary>
        /// Overrides the greater than operator of the <see cref="VFVersion"/> structure.
        /// </summary>
        /// <param name="a"><see cref="VFVersion"/></param>
        /// <param name="b"><see cref="VFVersion"/></param>
        /// <returns>True if the a version is greater than the b version</returns>
        public static bool operator >(VFVersion a, VFVersion b)
        {
            if (a.Major > b.Major)
                return true;
            if (a.Major < b.Major)
                return false;
            if (a.Minor > b.Minor)
                return true;
            if (a.Minor < b.Minor)
                return false;
            if (a.Patch > b.Patch)
                return true;
            if (a.Patch < b.Patch)
                return false;
            if (a.Revision > b.Revision)
                return true;
            if (a.Revision < b.Revision)
                return false;
            if (a.BuildDateTime > b.BuildDateTime)
                return true;
            if (a.BuildDateTime < b.BuildDateTime)
                return false;
            return false;
        }
    }




}
