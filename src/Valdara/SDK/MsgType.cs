/*
 * Message direction codes stored as a 16-bit short: 690 is server to client and 689 is client to
 * server.
 */
namespace Valdara.SDK
{
	public enum MsgType : short
	{
		ServerToClient = 690,
		ClientToServer = 689
	}
}
