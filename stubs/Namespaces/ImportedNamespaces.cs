// Stand-in for asset namespaces that src only imports (no members are used): each holds one placeholder type.
namespace YarnSpinnerForDND
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace YarnSpinnerForDND.Extentions
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace DIY
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace DataTables
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace FileIO
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace HellTap
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace VoxelBusters.CoreLibrary
{
	internal static class NamespacePlaceholder
	{
	}
}
