/*
 * Describes one key information entry: a name and category pair with unit labels and decimal
 * precisions for the metric, US and imperial systems, plus how weekly values are combined.
 * KeyInformationRepository builds entries from XML, and the two static helpers find an entry in a
 * list and pick a precision from a unit label.
 */
using System.Collections.Generic;

namespace ExportService.CacheReport
{
    public class KeyInformationData
    {      
        public KeyInformationData()
        {
        }

        /// <summary>
        /// weekcalc is the enum's position: 0 gives Average, 2 gives LastValue and 7 gives
        /// Difference.
        /// </summary>
        public KeyInformationData(string name, string category, string metric, int metricprec, string us, int usprec, string imp, int impprec, int weekcalc )
        {
            Name = name;
            Category = category;
            Metric = metric;
            MetricPrec = metricprec;
            US = us;
            USPrec = usprec;
            Imp = imp;
            ImpPrec = impprec;
            try {
                WeekCalc=(WeekCalcType)weekcalc;
            }
            catch {
                WeekCalc = WeekCalcType.Average;
            }
        }
        
        public string Name { get; private set; }

        public string Category { get; private set; }

        public string Metric { get; private set; }

        public int MetricPrec { get; private set; }

        public string US { get; private set; }

        public int USPrec { get; private set; }

        public string Imp { get; private set; }

        public int ImpPrec { get; private set; }

        public enum FLCalcType
        {
            Average,            // valid for temperature, Wind, Data Age, Velocity. result=average
            Difference,         // valid for signedpressure, temperature, Wind, 12hr Wind, Rain per hr, Data Age, Velocity. result=fl1-fl2
            Percentage,         // valid for inchiba. result=(fl1/fl2)*100
            AbsoluteDifference  // valid for signedpressure, temperature, Wind, 12hr Wind, Rain per hr, Data Age, Velocity. result=|fl1-fl2|
        }

        public enum WeekCalcType
        {
            Average,
            Accumulate,
            LastValue,
            FirstValue,
            MinValue,
            MaxValue,
            None,
            Difference
        }

        public WeekCalcType WeekCalc { get; private set;}

        /// <summary>
        /// Linear scan comparing name and category with case-sensitive ==; when entries repeat the
        /// first match wins, and null means none matched, so callers must check before use.
        /// </summary>
        public static KeyInformationData SearchKeyInformation(string name, string category, List<KeyInformationData> kilist)
        {
            foreach (KeyInformationData k in kilist)
            {
                if (k.Name == name && k.Category == category)
                    return k;
            }
            return null;
        }

        /// <summary>
        /// Checks the trimmed units against Metric, then US, then Imp, and the first equal label
        /// wins: "kg " against a Metric of "kg" yields MetricPrec, while an unknown label gives 0.
        /// </summary>
        public static int SearchPrecByUnit(KeyInformationData kif, string units)
        {
            if (kif.Metric == units.Trim())
                return kif.MetricPrec;
            else if (kif.US == units.Trim())
                return kif.USPrec;
            else if (kif.Imp == units.Trim())
                return kif.ImpPrec;
            else
                return 0;
        }
    }
}
