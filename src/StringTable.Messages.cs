// Blank placeholder for the code's hidden string table StringTable.Messages (the table itself is not
// part of the sources). No string is decoded or written here: every entry is returned as an empty
// string, so callers that look names up by it (BigTradeTypeConverter) find nothing.
namespace StringTable
{
	internal static class Messages
	{
		internal static string Hus9GvbjwV(int n)
		{
			return string.Empty;
		}
	}
}
