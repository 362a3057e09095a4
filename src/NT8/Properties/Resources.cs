using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using TelreVan.NT8.Properties;

namespace TelreVan.NT8.Properties
{
	[DebuggerNonUserCode]
	[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
	internal class Resources
	{
		private static ResourceManager resourceManager;

		private static CultureInfo resourceCulture;


		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static ResourceManager ResourceManager
		{
			get
			{
				if (resourceManager == null)
				{
					resourceManager = new ResourceManager("TelreVan.NT8.Properties.Resources", typeof(Resources).Assembly);
				}
				return resourceManager;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static CultureInfo CultureOverride
		{
			set
			{
				resourceCulture = value;
			}
		}

		[SpecialName]
		internal static Bitmap CandleChandelierImage()
		{
			return (Bitmap)ResourceManager.GetObject("CandleСhandelier", resourceCulture);
		}

		[SpecialName]
		internal static Bitmap CandleBodyImage()
		{
			return (Bitmap)ResourceManager.GetObject("СandleBody", resourceCulture);
		}

		[SpecialName]
		internal static Bitmap CandleWickImage()
		{
			return (Bitmap)ResourceManager.GetObject("СandleWick", resourceCulture);
		}

		internal Resources()
		{
		}
	}
}
