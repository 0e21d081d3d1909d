namespace De.Torderel.CPWS.Framework.Utils.Properties
{
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
	[global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
	internal class Resources
	{
		
		private static global::System.Resources.ResourceManager resourceMan;
		
		private static global::System.Globalization.CultureInfo resourceCulture;
		
		[global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		internal Resources()
		{
		}

		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (object.ReferenceEquals(resourceMan, null))
				{
					global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("De.Torderel.CPWS.Framework.Utils.Properties.Resources", typeof(Resources).Assembly);
					resourceMan = temp;
				}
				return resourceMan;
			}
		}
		
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Globalization.CultureInfo Culture
		{
			get
			{
				return resourceCulture;
			}
			set
			{
				resourceCulture = value;
			}
		}

		internal static System.Drawing.Bitmap FI_Fehler_32x32
		{
			get
			{
				object obj = ResourceManager.GetObject("FI_Fehler_32x32", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap FI_Information_32x32
		{
			get
			{
				object obj = ResourceManager.GetObject("FI_Information_32x32", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap FI_Warnung_32x32
		{
			get
			{
				object obj = ResourceManager.GetObject("FI_Warnung_32x32", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static string TXT_CANCEL
		{
			get
			{
				return ResourceManager.GetString("TXT_CANCEL", resourceCulture);
			}
		}

		internal static string TXT_CORRECT
		{
			get
			{
				return ResourceManager.GetString("TXT_CORRECT", resourceCulture);
			}
		}

		internal static string TXT_NO
		{
			get
			{
				return ResourceManager.GetString("TXT_NO", resourceCulture);
			}
		}

		internal static string TXT_OK
		{
			get
			{
				return ResourceManager.GetString("TXT_OK", resourceCulture);
			}
		}

		internal static string TXT_REJECT
		{
			get
			{
				return ResourceManager.GetString("TXT_REJECT", resourceCulture);
			}
		}

		internal static string TXT_YES
		{
			get
			{
				return ResourceManager.GetString("TXT_YES", resourceCulture);
			}
		}
	}
}
