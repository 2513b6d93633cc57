/*
 * Pairs a byte buffer with a separate count of how many of its leading bytes hold the message.
 */
namespace TorsaLin.Utilities.Logs
{
   public class LogMessageEntity
	{
		#region Private variables
		private int messageLength;
		private byte[] message;
		#endregion
		public LogMessageEntity()
		{
			// Every new entity starts with a 1500-byte buffer; Length stays zero until set.
			message = new byte[1500];
		}

		#region Properties
		public byte[] Message
		{
			get { return message; }
			set { message = value; }
		}

		public int Length
		{
			get { return messageLength; }
			set { messageLength = value; }
		}
		#endregion

	}
}
