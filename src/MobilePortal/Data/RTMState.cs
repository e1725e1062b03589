/*
 * Serializable list of RTM states, from Unknown to Authorized, for data contracts.
 */
using System.Runtime.Serialization;



namespace MobilePortal.Data
{
	[DataContract()]
	public enum RTMState {
		[EnumMember()]	Unknown,
		[EnumMember()]	Running,
		[EnumMember()]	Stopped,
		[EnumMember()]  Error,
		[EnumMember()]	Authorized
	} // DATA type
}
