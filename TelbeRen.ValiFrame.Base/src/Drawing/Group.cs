/*
 * Base for composite drawings that lay out child objects in PlaceElements and keep connection
 * instructions in their own DescriptionBuilder; the virtual members default to no tags, no
 * connections and no work. Creating a Group creates a DescriptionBuilder, which fixes the shared
 * color map from then on.
 */
using System.Drawing;

namespace TelbeRen.ValiFrame.Base.Drawing
{
	public abstract class Group : VFDrawingInstrument
	{
		protected static readonly Font m_DefaultFont = new Font ("Arial", 10f, FontStyle.Regular);

		protected IDescriptionBuilder m_DescriptionBuilder;

		public abstract void PlaceElements ();

		public Group (string filename, string root) : base(filename, root)
		{
			m_DescriptionBuilder = new DescriptionBuilder();
		}

		public Group ()
		{
			m_DescriptionBuilder = new DescriptionBuilder();
		}

		public string ConnectionInstructions {
			get {
				return m_DescriptionBuilder.ToString ();
			}
		}

		public virtual void AddConnections ()
		{

		}

		public virtual VFText[] GetTags ()
		{
			return new VFText[0];
		}

		public virtual VFConnection[] GetConnections ()
		{
			return new VFConnection[0];
		}
		
		public virtual void AddDescription (IDescriptionBuilder descriptionBuilder)
		{
			descriptionBuilder.Append(m_DescriptionBuilder.ToString());
		}

	}
}
