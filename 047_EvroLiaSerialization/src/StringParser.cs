/*
 * Cursor-based scanner over a text string set by Open, offering whitespace skipping, literal
 * matching and signed integer reading; every failure goes through TellError, which throws.
 */
namespace EvroLia.Serialization {
	public class StringParser
	{
		protected int								m_ReadPosition;
		protected string							m_Text;


		public StringParser()
		{
		}

		public void Open(string text)
		{
			m_ReadPosition = 0;
			m_Text = text;
		}

		public virtual void TellError(string message)
		{
			// Includes the whole text being parsed in the message; it never returns, so callers
			// continue only on success.
			throw new SerializationException(string.Format("{0} Value: '{1}'", message, m_Text), null);
		}

		public bool HasUnreadText
		{
			get
			{
				return m_ReadPosition < m_Text.Length;
			}
		}

		public void SkipWhiteSpace()
		{
			while(HasUnreadText) {
				char c = m_Text[m_ReadPosition];
				switch(c) {
				case ' ':
				case '\r':
				case '\n':
				case '\t':
					m_ReadPosition++;
					break;
				default:
					return;
				}
			}
		}

		public bool TrySkip(char c)
        {
			if(HasUnreadText && m_Text[m_ReadPosition] == c) {
				m_ReadPosition++;
				return true;
			}
			return false;
		}

		public bool TrySkip(string s)
		{
			// Matches only as a whole: a partial match leaves the position unchanged.
			for(int i = 0; i < s.Length; i++) {
				if(m_ReadPosition + i >= m_Text.Length) {
					return false;
				}
				if(m_Text[m_ReadPosition + i] != s[i]) {
					return false;
				}
			}
			m_ReadPosition += s.Length;
			return true;
		}

		public int ReadSign()
        {
			if(HasUnreadText) {
				switch(m_Text[m_ReadPosition]) {
				case '+':
					m_ReadPosition++;
					return 1;
				case '-':
					m_ReadPosition++;
					return -1;
				}
			}
			return 1;
		}

		public int ReadInt()
        {
			// Example: "-42]" gives sign -1 and digits 42, returns -42 and stops before ']'; a
			// sign with no digit after it throws.
			int sign = ReadSign();

			int u = 0;
			bool digitFound = false;
			while(HasUnreadText) {
				char c = m_Text[m_ReadPosition];
				if(c < '0' || c > '9') {
					break;
				}
				u *= 10;
				u += c - '0';
				digitFound = true;
				m_ReadPosition++;
			}
			if(!digitFound) {
				TellError("Missing digit.");
			}
			return sign * u;
		}

		public int ReadInt(int defaultValue)
        {
            // Whitespace is not skipped, so only a fully consumed text yields the default.
            if(HasUnreadText) {
				return ReadInt();
			}
            return defaultValue;
        }
	}
}
