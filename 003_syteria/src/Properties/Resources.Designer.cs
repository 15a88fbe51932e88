using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;
using System.Runtime.CompilerServices;
using StringResources;
namespace syteria.Properties
{
	[DebuggerNonUserCode]
	[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
	internal class Resources
	{
		private static ResourceManager resourceMan;

		private static CultureInfo resourceCulture;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal Resources()
		{
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static ResourceManager ResourceStore
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (object.ReferenceEquals(resourceMan, null))
				{
					ResourceManager resourceManager = new ResourceManager("syteria.Properties.Resources", typeof(Resources).Assembly);
					resourceMan = resourceManager;
				}
				return resourceMan;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static CultureInfo Culture
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return resourceCulture;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				resourceCulture = value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Bitmap LoadBitmap1()
		{
			object @object = ResourceStore.GetObject(StringTable.gpTs0k9Lfs(10368), resourceCulture);
			return (Bitmap)@object;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Bitmap LoadBitmap2()
		{
			object @object = ResourceStore.GetObject(StringTable.gpTs0k9Lfs(10406), resourceCulture);
			return (Bitmap)@object;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Bitmap LoadBitmap3()
		{
			object @object = ResourceStore.GetObject(StringTable.gpTs0k9Lfs(10424), resourceCulture);
			return (Bitmap)@object;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Bitmap LoadBitmap4()
		{
			object @object = ResourceStore.GetObject(StringTable.gpTs0k9Lfs(10464), resourceCulture);
			return (Bitmap)@object;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Bitmap LoadBitmap5()
		{
			object @object = ResourceStore.GetObject(StringTable.gpTs0k9Lfs(10504), resourceCulture);
			return (Bitmap)@object;
		}
	}
}
