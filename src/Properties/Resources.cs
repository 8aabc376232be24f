/*
 * Gives typed access to five bitmaps in the assembly's embedded resources. Each property asks one
 * shared ResourceManager for its image by name on every read and casts the result, so a name the
 * resources lack yields null, and an entry that is not a Bitmap throws.
 */
using System.Drawing;
using System.Resources;

namespace OLTLauncher.Properties
{
	// The images of Resources.resx that the designers use.
	internal class Resources
	{
		private static ResourceManager resourceMan = new ResourceManager("OLTLauncher.Properties.Resources", typeof(Resources).Assembly);

		internal static Bitmap WWLogin_A		{ get { return (Bitmap)resourceMan.GetObject("WWLogin_A"); } }
		internal static Bitmap ButtonClose_A	{ get { return (Bitmap)resourceMan.GetObject("ButtonClose_A"); } }
		internal static Bitmap ButtonDelete_A	{ get { return (Bitmap)resourceMan.GetObject("ButtonDelete_A"); } }
		internal static Bitmap WWMain1			{ get { return (Bitmap)resourceMan.GetObject("WWMain1"); } }
		internal static Bitmap Belbebex_1		{ get { return (Bitmap)resourceMan.GetObject("Belbebex_1"); } }
	}
}
