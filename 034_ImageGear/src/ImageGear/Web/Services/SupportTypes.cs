namespace ImageGear.Web.Services
{
   /// <summary>
   /// Holds a block of binary data
   /// </summary>
   class BinaryData
   {
      public BinaryData() { }

      byte[] m_bytes;
      public byte[] Bytes
      {
         get { return m_bytes; }
         set { m_bytes = value; }
      }
   }

   /// <summary>
   /// Holds a pair of strings
   /// </summary>
   class StringPair
   {
      public string First;
      public string Second;

      public StringPair(string first, string second)
      {
         First = first;
         Second = second;
      }
   }

   /// <summary>
   /// The numeric values are explicit, so a stored or transmitted number maps to a fixed state.
   /// </summary>
   enum ToggleState : int
   {
      Off = 0,
      On = 1,
   }

   delegate void ServiceEventHandler(object sender, ServiceEventArgs e);

   /// <summary>
   /// The arguments of a service event (<see cref="ServiceEventHandler"/>); it carries nothing of its own.
   /// </summary>
   class ServiceEventArgs : System.EventArgs
   {
   }
}
