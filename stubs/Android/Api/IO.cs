// Stand-in for java.io (files and streams over System.IO) and org.json (over System.Text.Json).
using System.Text.Json.Nodes;

namespace Java.IO
{
    public interface ISerializable : Android.Runtime.IJavaObject { }

    public class IOException : Java.Lang.Exception
    {
        public IOException() { }
        public IOException(string message) : base(message) { }
    }

    public class FileNotFoundException : IOException
    {
        public FileNotFoundException(string message) : base(message) { }
    }

    public class File : Java.Lang.Object
    {
        public File(string path) { AbsolutePath = System.IO.Path.GetFullPath(path); }

        /// <summary>A folder the system hands out; it exists once asked for, as on the device.</summary>
        internal static File Folder(string path)
        {
            Directory.CreateDirectory(path);
            return new File(path);
        }

        public string AbsolutePath { get; }
        /// <summary>
        /// Path gives the absolute path here, while java.io.File.getPath returns the path as it was
        /// given.
        /// </summary>
        public string Path => AbsolutePath;
        public override string ToString() => AbsolutePath;
    }

    public abstract class OutputStream : Java.Lang.Object
    {
        public void Write(byte[] buffer) => Write(buffer, 0, buffer.Length);
        public abstract void Write(byte[] buffer, int offset, int count);
        public virtual void Close() { }
    }

    public class FileOutputStream : OutputStream
    {
        private readonly FileStream _stream;

        public FileOutputStream(string name)
        {
            try { _stream = new FileStream(name, FileMode.Create, FileAccess.Write); }
            catch (System.IO.IOException e) { throw new FileNotFoundException(e.Message); }
        }

        public override void Write(byte[] buffer, int offset, int count) => _stream.Write(buffer, offset, count);
        public override void Close() => _stream.Dispose();
    }

    public abstract class InputStream : Java.Lang.Object
    {
        /// <summary>Bytes read, or -1 at the end of the stream.</summary>
        public int Read(byte[] buffer) => Read(buffer, 0, buffer.Length);
        public abstract int Read(byte[] buffer, int offset, int count);
        public virtual void Close() { }
    }

    public class FileInputStream : InputStream
    {
        private readonly FileStream _stream;

        public FileInputStream(string name)
        {
            try { _stream = new FileStream(name, FileMode.Open, FileAccess.Read, FileShare.ReadWrite); }
            catch (System.IO.IOException e) { throw new FileNotFoundException(e.Message); }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            if (count == 0) return 0;
            var n = _stream.Read(buffer, offset, count);
            return n == 0 ? -1 : n;
        }

        public override void Close() => _stream.Dispose();
    }
}

namespace Org.Json
{
    public class JSONException : Java.Lang.Exception
    {
        public JSONException(string message) : base(message) { }
    }

    public class JSONObject : Java.Lang.Object
    {
        private readonly JsonObject _node;

        public JSONObject() { _node = new JsonObject(); }

        public JSONObject(string json)
        {
            try { _node = JsonNode.Parse(json) as JsonObject; }
            catch (System.Text.Json.JsonException e) { throw new JSONException(e.Message); }
            if (_node == null) throw new JSONException("Value is not a JSONObject: " + json);
        }

        public JSONObject Put(string name, int value) { _node[name] = value; return this; }

        public JSONObject Put(string name, Java.Lang.Object value)
        {
            // Null is written as JSON null and any other non-JSONObject value as its string,
            // whereas org.json removes the key on null and keeps numbers as numbers.
            _node[name] = value is JSONObject o ? JsonNode.Parse(o.ToString()) : JsonValue.Create(value?.ToString());
            return this;
        }

        public override string ToString() => _node.ToJsonString();
    }
}
