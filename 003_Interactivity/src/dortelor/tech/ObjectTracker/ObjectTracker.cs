using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace dortelor.tech.ObjectTracker
{
    /// <summary>
    /// 
    /// This tool is used to track down memory hogs and possibly leaks.
    /// usage:
    /// 
    /// ObjectTracker.instance.TakeSample(string sampleName, string description)
    /// will snapshot memory into a named sample
    /// 
    /// ObjectTracker.instance.Compare(string sampleName, string description, int a, int b)
    /// will compare any two samples (0 is first, -1 is last)
    /// 
    /// ObjectTracker.TrackObjectDetails will enable or disable collecting name info about objects.  This is very expensive time and memory wise.
    /// 
    /// ObjectTracker.ShowMemoryStats = true; will add other high level memory info to reports
    /// 
    /// </summary>

    public class ObjectTracker
    {
        public class TrackedObject
        {
            public int sizeInBytes;

            public string name;
            public int id;
            public string type;

            /// <summary>
            /// formatted for printing
            /// </summary>
            /// <returns></returns>
            public override string ToString()
            {
                return myFormat("{1,-32}{2,-32}{3,10:F0} kb", "id", type, name, sizeInBytes / 1024f);
            }

            /// <summary>
            /// For inserting into Dictionaries
            /// </summary>
            /// <returns></returns>
            public override int GetHashCode()
            {
                return id;
            }

            /// <summary>
            /// For inserting into Dictionaries
            /// </summary>
            /// <returns></returns>
            public override bool Equals(object obj)
            {
                return obj.GetHashCode() == this.GetHashCode();
            }
        }

        private class Sample
        {
            public class InstanceCountInfo
            {
                public int count;
                public int sizeInBytes;
            }

            HashSet<TrackedObject> objects = new HashSet<TrackedObject>(new TrackedObjectEqualityComparer());

            public Dictionary<string, InstanceCountInfo> MemUsageByType = new Dictionary<string, InstanceCountInfo>();


            //to use this you have to enable tracking metadata where the sample is taken.
            public Dictionary<string, InstanceCountInfo> MemUsageByName = new Dictionary<string, InstanceCountInfo>();

            /// <summary>
            /// creates and populates a snapshot with top level objects 
            /// </summary>
            /// 
            public Sample()
            {
                
                UnityEngine.Object[] toplevel = Resources.FindObjectsOfTypeAll(typeof(UnityEngine.Object));

                foreach (UnityEngine.Object o in toplevel)
                {
                    int size = UnityEngine.Profiler.GetRuntimeMemorySize(o);

                    string type = o.GetType().ToString();
                    string name = string.Empty;

                    if (TrackObjectDetails)
                    {
                        name = GetObjectPathName(o);

                        this.objects.Add(new TrackedObject() { id = o.GetInstanceID(), type = type, name = name, sizeInBytes = size });
                    }

                    if (!MemUsageByType.ContainsKey(type))
                    {
                        MemUsageByType[type] = new InstanceCountInfo();
                    }

                    InstanceCountInfo v = MemUsageByType[type];
                    v.count++;
                    v.sizeInBytes += size;

                    if(TrackObjectDetails)
                    {
                        string key = myFormat("{0,-32}{1,-32}", type, name);
                        if (!MemUsageByName.ContainsKey(key))
                        {
                            MemUsageByName[key] = new InstanceCountInfo();
                        }

                        InstanceCountInfo nv = MemUsageByName[key];
                        nv.count++;
                        nv.sizeInBytes += size;
                        
                    }
                }
            }

            public static void Print(HashSet<TrackedObject> toPrint)
            {
                int totalbytes = 0;
                int totalobjects = 0;

                var sum = toPrint.OrderByDescending(o => o.type + o.name);
            
                foreach (TrackedObject o in sum)
                {
                    Console.WriteLine(o);
                    totalbytes += o.sizeInBytes;
                    totalobjects++;
                }
            
                Console.WriteLine(myFormat("\n\n{0} Objects.  {1,-10:F0} KB", totalobjects, totalbytes/1024));
            }

            
            public static void PrintStats(HashSet<TrackedObject> toPrint, List<int> counts)
            {
                int totalbytes = toPrint.Sum(o => o.sizeInBytes);
                int totalobjects = toPrint.Sum( o => 1);

                var sum = toPrint.OrderByDescending(o => o.sizeInBytes);
                
                ObjectTracker.ClearLog();
                foreach(var count in counts)
                {
                    var iterator = sum.Take(count);
                    ObjectTracker.AppendLog("Top " + count + "_____________________________________________________");
                    foreach (TrackedObject o in iterator)
                    {
                        ObjectTracker.AppendLog(string.Empty  + o);
                    }
                    ObjectTracker.AppendLog("__________________________________________________________");
                }
                ObjectTracker.AppendLog(myFormat("Total {0} Objects.  {1} KB", totalobjects, totalbytes / 1024));

                if (ObjectTracker.ShowMemoryStats)
                {
                    ObjectTracker.AppendLog("UnityEngine.Profiler.GetMonoHeapSize() " + UnityEngine.Profiler.GetMonoHeapSize() / 1024);
                    ObjectTracker.AppendLog("UnityEngine.Profiler.GetMonoUsedSize() " + UnityEngine.Profiler.GetMonoUsedSize() / 1024);
                    ObjectTracker.AppendLog("UnityEngine.usedHeapSize " + UnityEngine.Profiler.usedHeapSize / 1024);
                    ObjectTracker.AppendLog("System.GC.GetTotalMemory() " + System.GC.GetTotalMemory(false) / 1024);
                }
                
                ObjectTracker.AppendLog("__________________________________________________________");
                ObjectTracker.FlushLog();

            }

            public void PrintStats(List<int> counts)
            {
                PrintStats(this.objects, counts);

                bool VERBOSE = true;

                if (VERBOSE)
                {
                    var sum = MemUsageByType.OrderByDescending(o => o.Value.sizeInBytes);

                    var iterator = sum.Take(15);
                    int totalmemusage = MemUsageByType.Sum(o => o.Value.sizeInBytes);

                    int totalusage = MemUsageByType.Sum(o => o.Value.count);

                    const string format = "{0,-80}{1,6}{2,10:F0} kb";

                    Log(myFormat(format, "Total", totalusage, totalmemusage / 1024));
                    
                    foreach (var o in iterator)
                    {
                        Log(myFormat(format, o.Key, o.Value.count, o.Value.sizeInBytes / 1024));
                    }
                    Log("--------------------------------------------------------");
                }
            }

            [Conditional("UNITY_EDITOR"), Conditional("UNITY_ANDROID")]
            public static void WriteToFile(string filename, HashSet<TrackedObject> toPrint)
            {
            #if !UNITY_IPHONE
                csv = true; //export with comma delimited names
                if (!Directory.Exists(CachePath))
                {
                    Directory.CreateDirectory(CachePath);
                }
            
                System.IO.FileStream fs = new System.IO.FileStream(CachePath + filename, System.IO.FileMode.Create);
                var cur = Console.Out;
                var log= new System.IO.StreamWriter(fs);
                Console.SetOut(log);
                Print(toPrint);
                log.Close();
                Console.SetOut(cur);
                csv = false;
            #endif
            }

            
            [Conditional("UNITY_EDITOR"), Conditional("UNITY_ANDROID")]
            public void WriteToFile(string filename)
            {
                WriteToFile(filename, this.objects);
            }
        }
        
        private static readonly string CachePath = Application.temporaryCachePath + "/ObjectTracker/";
                
        //we store one sample per sample name by default but we may want to track more 
        public static int NumSamplesToStore = 1;
        
        private static bool csv = false;
        public class TrackedObjectEqualityComparer : IEqualityComparer<TrackedObject>
        {

            public int GetHashCode(TrackedObject obj)
            {
                return myhash(obj);
            }

            private int myhash(TrackedObject obj)
            {
                return obj.id;
            }

            public bool Equals(TrackedObject a, TrackedObject b)
            {
                return (a.type == b.type && myhash(a) == myhash(b));
            }
        }
        private Dictionary<string, List<Sample>> namedSample = new Dictionary<string, List<Sample>>();
        private Dictionary<string, int> namedSampleCount = new Dictionary<string, int>();

        static StringBuilder _sb = new StringBuilder();
        
        private ObjectTrackerLogger csvLogger;
        public ObjectTracker()
        {
            csvLogger = new ObjectTrackerLogger("memory", "memory.csv");
            csvLogger.LogLine(myFormat("{0},{1},{2},{3},{4}", "Filename", "Mono Heap Size", "Mono Used Size", "Used Heap Size", "Total Object Memory"));

        }
        
        private static ObjectTracker _instance;
        public static ObjectTracker instance
        {
           get
            {
                if (_instance==null)
                {
                   _instance = new ObjectTracker();
                    TrackObjectDetails = true;
                }
                return _instance;
                
            }
        }

        public static bool ShowMemoryStats
        {
            get; set; 
        }

        public static bool TrackObjectDetails
        {
            get; 
            set; 
        }

        public static void ClearLog()
        {
            _sb.Length = 0;
        }
        
        public static void AppendLog(string message)
        {
            Log(message);
        }
        
        public static void FlushLog()
        {
            Debug.Log("OT: " + _sb.ToString());
        }
        
        public void LogCSV(string message)
        {
            Debug.Log("CSV: " + message);
            csvLogger.LogLine(message);
        }
        public static void Log(string message)
        {
            Debug.Log("OT: " + message);
        }
        
        public static string myFormat(string format, params object[] args)
        {
            if (csv)
            {
                string[] stringArgs = new string[args.Length];
                int i = 0;
                Array.ForEach(args, el => stringArgs[i++] = el.ToString());
                return  string.Join(",", stringArgs);
            }
            else
            {
                return string.Format(format, args);
            }

        }

        private static string GetObjectPathName(UnityEngine.Object o)
        {
            List<string> parts = new List<string>();
            parts.Add(o.name);

            GameObject go = o as GameObject;
            if (!go)
            {
                Component component = o as Component;
                go = component != null ? component.gameObject : null;
            }

            if (go)
            {
                while (go.transform.parent != null)
                {
                    go = go.transform.parent.gameObject;
                    parts.Add("/");
                    parts.Add(go.name);
                }
            }

            parts.Reverse();
            return string.Join(string.Empty, parts.ToArray());
        }
        
        /// <summary>
        /// Make a new sample.
        /// </summary>
        /// <param name="name">Name of sample.  A count is appended to name and the result is returned in a dictionary</param>
        /// <param name="description">Sample description</param>
        /// <param name="showTop">Print top x biggest consumers</param>
        [Conditional("UNITY_EDITOR"), Conditional("UNITY_ANDROID")]
        public void TakeSample(string name, string description, int showTop = 10)
        {
            if (NumSamplesToStore > 1)
            {
                if (!namedSample.ContainsKey(name))
                {
                    namedSample[name] = new List<Sample>(NumSamplesToStore);
                    namedSampleCount[name] = 0;
                }
                
                while (namedSample[name].Count >= NumSamplesToStore)
                {
                    namedSample[name].RemoveAt(1);
                }
            }
            else
            {
                namedSample[name] = new List<Sample>(NumSamplesToStore);
                if (!namedSampleCount.ContainsKey(name))
                {
                    namedSampleCount[name] = 0;
                }
            }
            
            Sample sample = new Sample();
            namedSample[name].Add(sample);
            
            int count = ++namedSampleCount[name];
            sample.WriteToFile("ObjectTracker_" + name + count + ".csv.txt");

            string descriptionName = description + "_" + name + count;
            Log("TakeSample " + descriptionName);

            int memoryTotal = sample.MemUsageByType.Sum(o => o.Value.sizeInBytes);

            LogCSV
            (
                myFormat("{0},{1},{2},{3},{4}", descriptionName, UnityEngine.Profiler.GetMonoHeapSize() / 1024, UnityEngine.Profiler.GetMonoUsedSize() / 1024, UnityEngine.Profiler.usedHeapSize / 1024, memoryTotal / 1024)
            );

            sample.PrintStats(new List<int>(  new int[] { showTop}  )); 
            
        }
        /// <summary>
        /// Compares two most recent samples
        /// </summary>
        /// <param name="name">sample names are appended with numbers and accessed through a dictionary.    compare accepts index values as -1 last entry and -2 second to last.</param>
        /// <param name="description">a descriptive string of what is being compared</param>
        /// <param name="showTop">Print top x biggest memory consumers</param>
        [Conditional("UNITY_EDITOR"), Conditional("UNITY_ANDROID")]
        public void CompareMostRecent(string name, string description, int showTop = 10)
        {
            Compare(name, description, -2, -1, showTop);
        }

        /// <summary>
        /// Compare two samples with the given sample name
        /// 
        /// Compare("sample", "compare first and last ax=0 bx=-1");
        /// </summary>
        /// <param name="name">sample names are appended with numbers and accessed through a dictionary.    compare accepts index values as -1 last entry and -2 second to last.</param>
        /// <param name="description"></param>
        /// <param name="showTop"></param>
        /// <param name="ax">Can be any value in range of number of samples. -1 is valid and refers to last sample added.  -2 refers to second to last up to -n</param>
        /// <param name="bx"></param>
        [Conditional("UNITY_ANDROID"), Conditional("UNITY_EDITOR")]
        public void Compare(string name, string description, int ax = -2, int bx = -1, int showTop = 10)
        {
            List<Sample> entry;
            namedSample.TryGetValue(name, out entry);

            if (entry != null && entry.Count > 1)
            {
                if(ax < 0)
                {
                    ax = entry.Count + ax;
                }
                if (bx < 0)
                {
                    bx = entry.Count + bx;
                }

                if (entry[ax] == null && entry[bx] == null)
                {
                    return;
                }

                Sample a = entry[ax];
                Sample b = entry[bx];

                Log(description + " Compare " + description + "_" + name + ax + bx);

                CompareMemUsage(a.MemUsageByType, b.MemUsageByType, showTop);
                CompareMemUsage(a.MemUsageByName, b.MemUsageByName, showTop);


            }
        }

        private void CompareMemUsage(Dictionary<string, Sample.InstanceCountInfo> a, Dictionary<string, Sample.InstanceCountInfo> _b, int showTop)
        {
            Dictionary<string, Sample.InstanceCountInfo> b = new Dictionary<string, Sample.InstanceCountInfo>(_b);

            foreach(KeyValuePair<string, Sample.InstanceCountInfo> v in a)
            {
                if(!b.ContainsKey(v.Key))
                {
                    b.Add(v.Key, new Sample.InstanceCountInfo());
                }
            }

            var sorted = b.OrderByDescending(o => o.Value.sizeInBytes);
            var sorted2 = showTop >= 0 ? sorted.Take(showTop) : sorted;

            int aBytesTotal = a.Sum(o => o.Value.sizeInBytes);
            int bBytesTotal = b.Sum(o => o.Value.sizeInBytes);
            int aCountTotal = a.Sum(o => o.Value.count);
            int bCountTotal = b.Sum(o => o.Value.count);

            const string format = "{0,-80}{1,6}{2,10:F0} kb{3,6}{4,10:F0} kb{5,10:F0} kb";

            Log(myFormat(format, "Total", aCountTotal, aBytesTotal / 1024, bCountTotal, bBytesTotal / 1024, (bBytesTotal - aBytesTotal) / 1024));
            
            Dictionary<string, float> result = new Dictionary<string, float>();
            foreach(KeyValuePair<string, Sample.InstanceCountInfo> o in sorted2)
            {
                Sample.InstanceCountInfo ovalA;
                if(!a.TryGetValue(o.Key, out ovalA))
                {
                    ovalA = new Sample.InstanceCountInfo();
                }

                Sample.InstanceCountInfo ovalB;
                if (!b.TryGetValue(o.Key, out ovalB))
                {
                    ovalB = new Sample.InstanceCountInfo();
                }

                float diff = (ovalB.sizeInBytes - ovalA.sizeInBytes) / 1024f;

                result.Add(myFormat(format, o.Key, ovalA.count, ovalA.sizeInBytes / 1024, ovalB.count, ovalB.sizeInBytes / 1024, diff), diff);
            }

            var sortedresult = result.OrderByDescending(o => o.Value);
            foreach (var v in sortedresult)
            {
                if (Math.Abs(v.Value) > 1)
                {
                    Log(v.Key);
                }
            }
            Log("---------------------------------------------------------------------");

        }
    }
}
