/*
 * An ordered list of summary levels for one view, numbered from 1, with the view's detail
 * dimension standing as the implied level after the last entry.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.QueryModels
{
    using static QueryXml;

    public class LevelsList : List<Level>
    {
        private ViewXml view;

        public LevelsList(ViewXml viewXml)
        {
            view = viewXml;
        }

        public string DetailDimension
        {
            get
            {
                // When view.IsFinance() holds, the detail dimension is the fixed "Account" rather
                // than view.Dimension.
                if (view.IsFinance())
                {
                    return "Account";
                }

                return view.Dimension;
            }
        }

        public bool IsEmpty
        {
            get
            {
                return Count == 0;
            }
        }

        public string TopSummaryDimension
        {
            get
            {
                // Null when the list is empty.
                return this.FirstOrDefault()?.Name;
            }
        }

        public virtual void Accept(IQueryXmlVisitor visitor)
        {
            foreach (Level item in this)
            {
                item.Accept(visitor);
            }
        }

        public string GetDimensionByLevelNumber(int levelNumber)
        {
            // Valid numbers run from 1 to Count + 1. With two levels, 1 and 2 return level names,
            // 3 returns DetailDimension, and 0 or 4 return null.
            if (levelNumber <= 0 || levelNumber > Count + 1)
            {
                return null;
            }
            else if (levelNumber == Count + 1)
            {
                return DetailDimension;
            }

            return this[levelNumber - 1].Name;
        }
    }
}
