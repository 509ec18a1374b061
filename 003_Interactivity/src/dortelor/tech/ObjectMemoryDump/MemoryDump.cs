/*
 * Writes a JSON-style snapshot of every loaded Unity object's runtime memory size. The public
 * DumpMemory bumps a per-name counter, builds a numbered file under the persistent data folder,
 * and hands a writer to the private overload. That overload lists all objects with
 * Resources.FindObjectsOfTypeAll and writes one entry per object. Every line goes to both the file
 * and the console.
 */
using System;
using System.IO;
using UnityEngine;


namespace dortelor.tech.ObjectMemoryDump
{
    public static class MemoryDump
    {
        /// <summary>
        /// Per-name counter, so repeated dumps under one name get new file numbers instead of
        /// overwriting.
        /// </summary>
        static hhDictionary<string, int> dumpCount = new hhDictionary<string, int>();

        private class MemoryDumpWriter
        {
            private StreamWriter sw;

            public MemoryDumpWriter(StreamWriter sw)
            {
                this.sw = sw;
            }

            public void Write(string s)
            {
                // A null stream is tolerated, but console output happens either way.
                if(sw != null )
                    sw.Write(s);
                Console.Out.Write(s);
            }

            public void WriteLine(string s)
            {
                if( sw != null )
                    sw.WriteLine(s);
                Console.Out.WriteLine(s);
            }
        }

        static void DumpMemory( MemoryDumpWriter writer )
        {
            // Type and name are padded to 32 characters; size is 10 wide with two decimals. Each
            // entry ends with a comma.
            const string format = "\t{{\"type\":\"{0,-32}\",\"name\":\"{1,-32}\",\"size\":{2,10:F2} }},\n";

            UnityEngine.Object[] objs = UnityEngine.Resources.FindObjectsOfTypeAll(typeof(UnityEngine.Object));
            writer.WriteLine("[\n");
            // Bytes divided by 1024.0f give kilobytes, e.g. 2048 becomes 2.00.
            writer.Write(string.Format(format, "MonoHeap", "Mono", UnityEngine.Profiler.GetMonoHeapSize() / 1024.0f));
            for (int i = 0; i < objs.Length; ++i)
            {
                UnityEngine.Object obj = objs[i];
                int objSize = UnityEngine.Profiler.GetRuntimeMemorySize(obj);
                string type = obj.GetType().ToString();

                writer.Write(string.Format(format, type, obj.name, objSize / 1024.0f));
            }
            // The null element gives the last entry's trailing comma something to precede.
            writer.WriteLine("\tnull\n]\n");
        }

        public static void DumpMemory(string name)
        {
            int idx = dumpCount.getValue(name); 
            ++idx;

            dumpCount[name] = idx;

            string path = Application.persistentDataPath + "/MemoryDump/";
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            // With name "Boss" and idx 3, the file is MemoryDump_Boss_3.json.
            string filename = path + "MemoryDump_" + name + "_" + idx + ".json";

            // The using block disposes the stream, which flushes it, even if the dump throws.
            using (StreamWriter sw = new StreamWriter(filename))
            {
                DumpMemory(new MemoryDumpWriter(sw));
            }
        }
    }
}
