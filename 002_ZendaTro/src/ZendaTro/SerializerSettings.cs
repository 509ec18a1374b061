using System.Runtime.Serialization.Formatters;
using Newtonsoft.Json;

namespace ZendaTro
{
    /// <summary>
    /// The JSON settings the game state, transactions and tuning are written and read with. Type
    /// names are written where the runtime type differs from the declared one (the object[] params
    /// of a transform, an interface field), so a reader can rebuild the same types.
    /// </summary>
    public static class SerializerSettings
    {
        private static JsonSerializerSettings readerSettings;
        private static JsonSerializerSettings writerSettings;

        public static JsonSerializerSettings ReaderSettings
        {
            get
            {
                if (readerSettings == null)
                {
                    readerSettings = CreateReaderInstance();
                }
                return readerSettings;
            }
        }

        public static JsonSerializerSettings WriterSettings
        {
            get
            {
                if (writerSettings == null)
                {
                    writerSettings = CreateWriterInstance(TypeNameHandling.Auto, FormatterAssemblyStyle.Full, NullValueHandling.Ignore, DefaultValueHandling.Ignore);
                }
                return writerSettings;
            }
        }

        public static JsonSerializerSettings CreateWriterInstance(TypeNameHandling typeNameHandling, FormatterAssemblyStyle assemblyStyle, NullValueHandling nullValueHandling, DefaultValueHandling defaultValueHandling)
        {
            return new JsonSerializerSettings
            {
                TypeNameHandling = typeNameHandling,
                TypeNameAssemblyFormatHandling = assemblyStyle == FormatterAssemblyStyle.Full ? TypeNameAssemblyFormatHandling.Full : TypeNameAssemblyFormatHandling.Simple,
                NullValueHandling = nullValueHandling,
                DefaultValueHandling = defaultValueHandling
            };
        }

        /// <summary>
        /// Reads type names wherever they were written, and replaces collections a constructor
        /// already filled rather than adding to them.
        /// </summary>
        public static JsonSerializerSettings CreateReaderInstance()
        {
            return new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.Auto,
                ObjectCreationHandling = ObjectCreationHandling.Replace
            };
        }
    }
}
