/*
 * Declares two serializable exception types that add no members beyond the standard constructor
 * set: no arguments, a message, a message with an inner exception, and a protected constructor.
 * The protected one rebuilds the exception from serialization info during deserialization.
 */
namespace Com.Ixnotec.SmartDialog.Student.Exceptions
{
  [System.Serializable]
  public class RouteNotFoundException : System.Exception
  {
    public RouteNotFoundException() { }

    public RouteNotFoundException(string message) : base(message) { }

    public RouteNotFoundException(string message, System.Exception inner) : base(message, inner) { }

    /// <summary>
    /// The runtime serializer calls this constructor, not application code, so [Serializable] needs
    /// it to round-trip.
    /// </summary>
    protected RouteNotFoundException(
        System.Runtime.Serialization.SerializationInfo info,
        System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
  }

  [System.Serializable]
  public class TypeNotRegisteredException : System.Exception
  {
    public TypeNotRegisteredException() { }

    public TypeNotRegisteredException(string message) : base(message) { }

    public TypeNotRegisteredException(string message, System.Exception inner) : base(message, inner) { }

    protected TypeNotRegisteredException(
        System.Runtime.Serialization.SerializationInfo info,
        System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
  }
}
