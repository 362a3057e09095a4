/*
 * Defines an exception type that adds nothing to Exception beyond its type.
 */
using System;

namespace TelreVan.NT8
{
	public class TelreVanInvalidAttributeException : Exception
	{
		public TelreVanInvalidAttributeException()
			: base()
		{
		}
	}
}
