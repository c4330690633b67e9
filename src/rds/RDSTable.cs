using System;
using System.Collections.Generic;

namespace rds
{
    /// <summary>
    /// Weighted loot table. Every read of rdsResultList makes a fresh draw of rdsCount picks:
    /// enabled "always" entries come first (they count toward rdsCount), then picks by weight,
    /// with replacement except for unique entries (at most once per draw). A picked nested table
    /// adds its own draw, an RDSNullValue adds nothing, an IRDSObjectCreator adds a new instance.
    /// Hooks: pre-evaluation on every enabled entry before the draw, hit on every pick,
    /// post-evaluation with the whole result on each returned entry and on the table.
    /// Not serializable on purpose: assets build it in OnEnable when the field is null.
    /// </summary>
    public class RDSTable : RDSObject, IRDSTable
    {
        private readonly List<IRDSObject> contents = new List<IRDSObject>();

        public RDSTable() : this(null, 1, 1, false, false, true)
        {
        }

        public RDSTable(IEnumerable<IRDSObject> contents, int count, double probability, bool unique, bool always, bool enabled)
            : base(probability, unique, always, enabled)
        {
            rdsCount = count;
            if (contents != null)
            {
                foreach (IRDSObject o in contents) AddEntry(o);
            }
        }

        public int rdsCount { get; set; }

        public IEnumerable<IRDSObject> rdsContents { get { return contents; } }

        public void AddEntry(IRDSObject entry)
        {
            contents.Add(entry);
            entry.rdsTable = this;
        }

        public void AddEntry(IRDSObject entry, double probability, bool unique = false, bool always = false, bool enabled = true)
        {
            entry.rdsProbability = probability;
            entry.rdsUnique = unique;
            entry.rdsAlways = always;
            entry.rdsEnabled = enabled;
            AddEntry(entry);
        }

        public IEnumerable<IRDSObject> rdsResult { get { return rdsResultList; } }

        public List<IRDSObject> rdsResultList
        {
            get
            {
                List<IRDSObject> result = new List<IRDSObject>();
                Draw(result, new HashSet<IRDSObject>());
                ResultEventArgs args = new ResultEventArgs(result);
                HashSet<IRDSObject> told = new HashSet<IRDSObject>();
                foreach (IRDSObject o in result)
                {
                    if (told.Add(o)) o.OnRDSPostResultEvaluation(args);
                }
                OnRDSPostResultEvaluation(args);
                return result;
            }
        }

        private void Draw(List<IRDSObject> result, HashSet<IRDSObject> uniquesTaken)
        {
            List<IRDSObject> enabled = new List<IRDSObject>();
            foreach (IRDSObject o in contents)
            {
                if (o.rdsEnabled) enabled.Add(o);
            }
            foreach (IRDSObject o in enabled)
            {
                o.OnRDSPreResultEvaluation(EventArgs.Empty);
            }

            int picks = 0;
            foreach (IRDSObject o in enabled)
            {
                if (o.rdsAlways && !(o.rdsUnique && uniquesTaken.Contains(o)))
                {
                    Take(o, result, uniquesTaken);
                    picks++;
                }
            }

            List<IRDSObject> candidates = new List<IRDSObject>();
            for (; picks < rdsCount; picks++)
            {
                candidates.Clear();
                double total = 0;
                foreach (IRDSObject o in enabled)
                {
                    if (o.rdsProbability > 0 && !(o.rdsUnique && uniquesTaken.Contains(o)))
                    {
                        candidates.Add(o);
                        total += o.rdsProbability;
                    }
                }
                if (candidates.Count == 0 || total <= 0) break;

                double roll = RDSRandom.GetDoubleValue(total);
                IRDSObject picked = candidates[candidates.Count - 1];
                double sum = 0;
                foreach (IRDSObject o in candidates)
                {
                    sum += o.rdsProbability;
                    if (roll < sum)
                    {
                        picked = o;
                        break;
                    }
                }
                Take(picked, result, uniquesTaken);
            }
        }

        private void Take(IRDSObject o, List<IRDSObject> result, HashSet<IRDSObject> uniquesTaken)
        {
            if (o.rdsUnique) uniquesTaken.Add(o);
            o.OnRDSHit(EventArgs.Empty);

            if (o is RDSNullValue)
            {
                return;
            }
            RDSTable table = o as RDSTable;
            if (table != null)
            {
                table.Draw(result, uniquesTaken);
                return;
            }
            IRDSTable otherTable = o as IRDSTable;
            if (otherTable != null)
            {
                result.AddRange(otherTable.rdsResult);
                return;
            }
            IRDSObjectCreator creator = o as IRDSObjectCreator;
            result.Add(creator != null ? creator.rdsCreateInstance() : o);
        }
    }
}
