using System.Runtime.CompilerServices;
using System.CodeDom.Compiler;
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Markup;
using System.Diagnostics.CodeAnalysis;
using TelreVan.NT8.Properties;

namespace TelreVan.NT8
{
	public partial class MVVMConstructorWindowX : Window
	{
	}
}
