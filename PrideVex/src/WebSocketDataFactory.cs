namespace PrideVex
{
    /// <summary>
    /// Turns the objects WebSocketServer sends and receives into message text and back.
    /// </summary>
    public abstract class WebSocketDataFactory
    {
        /// <summary>
        /// Null or empty text means nothing is sent.
        /// </summary>
        public abstract string Serialize(object obj);

        /// <summary>
        /// Null means the message is ignored.
        /// </summary>
        public abstract object Deserialize(string message);
    }
}
