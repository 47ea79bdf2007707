using System;
using System.Runtime.Serialization;

namespace CrtImplementationDetails
{
	/// <summary>
	/// Serializable with the (info, context) constructor, so it can be marshalled across AppDomain
	/// boundaries.
	/// </summary>
	[Serializable]
	internal class OpenMPWithMultipleAppdomainsException : Exception
	{
		/// <summary>Initializes a new instance of the CrtImplementationDetails.OpenMPWithMultipleAppdomainsException class with serialized data.</summary>
		/// <param name="info">The object that holds the serialized object data.</param>
		/// <param name="context">The contextual information about the source or destination.</param>
		protected OpenMPWithMultipleAppdomainsException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		/// <summary>
		/// Carries no message; the type alone identifies the condition.
		/// </summary>
		public OpenMPWithMultipleAppdomainsException()
		{
		}
	}
}
