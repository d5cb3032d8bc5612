/*
 * Computes every distinct non-zero sum that a subset of the given numbers can form, rounded to two
 * decimals and sorted ascending.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IXVIRO.Common
{
    public class DistSum
    {
        readonly float[] mArr;
        List<float> mSums;

        public DistSum(List<float> arr)
        {
            mArr = arr.ToArray();
            // The list starts out holding the input values themselves, so they stay in the result
            // alongside the subset sums.
            mSums = new List<float>(arr);
        }

        public List<float> Sums
        {
            get
            {
                if (mArr == null) throw new System.InvalidProgramException("[EX-EE2041F4] Uninitialized array!");

                DistSumRec(mArr.Length, 0.0f, 0);
                mSums = mSums.Distinct().ToList().OrderBy(x => x).ToList();
                return mSums;
            }
        }

        /// <summary>
        /// Each element is either added or skipped, giving 2^n leaves: for {1, 2} the leaves are 3,
        /// 1, 2 and 0, and the 0 from the empty subset is dropped.
        /// </summary>
        private void DistSumRec(int n, float sum, int currindex)
        {
            if (currindex > n)
                return;

            if (currindex == n)
            {
                float res = (float)Math.Round(sum, 2);
                if (res != 0f)
                    mSums.Add(res);
                return;
            }

            DistSumRec(n, sum + mArr[currindex], currindex + 1);
            DistSumRec(n, sum, currindex + 1);
        }
    }
}
