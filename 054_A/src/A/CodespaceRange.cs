namespace A
{
	internal class CodespaceRange
	{
		private byte[] start;
		private byte[] end;
		public CodespaceRange()
		{
		}

		public byte[] Start
		{
			get { return this.start; }
			set { this.start = value; }
		}

		public byte[] End
		{
			get { return this.end; }
			set { this.end = value; }
		}

		/// <summary>
		/// Bounds are checked byte by byte, not lexicographically. For example, with Start {81 40}
		/// and End {9F FC}, code {85 30} fails because 30 &lt; 40.
		/// </summary>
		public bool Matches( byte[] code, int offset, int length )
		{
			// Codes shorter than Start or longer than End never match. Start and End must be set
			// before calling.
			if (length < Start.Length || length > End.Length)
			{
				return false;
			}
			// Edge case: when the matching byte code is same as the end byte code.
			if (End.Length == length)
			{
				for (int i = 0; i < End.Length; i++)
				{
					int startByte = End[i] & 0xff;
					int codeByte = code[offset + i] & 0xff;
					if (startByte < codeByte)
					{
						return false;
					}
				}
			}
			// Edge case: when the matching byte code is same as the begin byte code.
			if (Start.Length == length)
			{
				for (int i = 0; i < Start.Length; i++)
				{
					int startByte = Start[i] & 0xff;
					int codeByte = code[offset + i] & 0xff;
					if (startByte > codeByte)
					{
						return false;
					}
				}
			}
			return true;
		}
	}
}
