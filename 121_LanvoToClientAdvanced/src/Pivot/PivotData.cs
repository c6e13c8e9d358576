/*
 * Stores account facts by dimension point and answers pivot cells. A cell's facts are those
 * reachable from both its row and its column point, and the Accumulator folds them into one value.
 * AddFact files a fact under every given point.
 */
using System.Collections.Generic;
using System.Linq;
using LanvoTo.WebTime.Bocif;
using LanvoTo.Client.Advanced.Pivot;

namespace LanvoTo.Client.Advanced.Pivot
{
    public class PivotData
    {
        private Dictionary<DimensionPoint, List<IAccountFact>> data;
        /// <summary>
        /// Must be set before GetFact, which calls it without a null check.
        /// </summary>
        public IAccountFactAccumulator Accumulator { get; set; }

        public PivotData()
        {
            data = new Dictionary<DimensionPoint, List<IAccountFact>>();
        }

        public Fact GetFact(DimensionPoint row, DimensionPoint column)
        {
            // The intersection keeps only facts reachable from both points and drops repeats, so a
            // fact filed under several included points counts once.
            var rowFacts = new HashSet<IAccountFact>(GetAllFacts(row));
            rowFacts.IntersectWith(GetAllFacts(column));

            return new Fact(Accumulator.Accumulate(rowFacts), row, column);
        }

        private IEnumerable<IAccountFact> GetAllFacts(DimensionPoint point)
        {
            // Null filters means no narrowing, so the result is the included points' facts,
            // repeats possible. Otherwise only facts found under both included and filter points
            // remain.
            var filters = point.GetFilterPoints();
            if (filters == null)
            {
                return GetAllFacts(point.GetIncludedPoints());
            }

            var points = new HashSet<IAccountFact>(GetAllFacts(point.GetIncludedPoints()));
            points.IntersectWith(GetAllFacts(filters));
            return points;

        }

        private IEnumerable<IAccountFact> GetAllFacts(IEnumerable<DimensionPoint> points)
        {
            return
                points.SelectMany(
                    p =>
                        {
                            List<IAccountFact> facts;
                            // Lookups use PointKey, and keys with nothing filed contribute no
                            // facts.
                            if (!data.TryGetValue(p.PointKey,out facts)) {
                                return Enumerable.Empty<IAccountFact>();
                            }
                            return facts;
                        });
        }

        public bool HasFacts(DimensionPoint dimensionPoint)
        {
            return GetAllFacts(dimensionPoint).Any();
        }

        public void AddFact(IAccountFact fact, IEnumerable<DimensionPoint> points)
        {
            foreach (var point in points)
            {
                // The object cast compares by reference, bypassing any == overload on
                // DimensionPoint.
                if ((object)point == null)
                {
                    continue;
                }

                List<IAccountFact> facts;

                if (!data.TryGetValue(point, out facts))
                {
                    facts = data[point] = new List<IAccountFact>();
                }

                facts.Add(fact);
            }
        }
    }
}
