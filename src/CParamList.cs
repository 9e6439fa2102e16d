/*
 * Holds a reusable argument array. PrepareAddParams clears it and makes room for the expected
 * count, AddParam then fills the slots in order, and GetParam and nGetParamNbr read them back.
 */
using System;

namespace WL
{
    class CParamList
    {
        private const int nLEN_PARAM_LIST = 20;
        private object[] m_tabParam = new object[nLEN_PARAM_LIST];
        private int m_nParamNbr = 0;
        private int m_nParamListsize = nLEN_PARAM_LIST;
        
        public void Reset()
        {
            for (int i = 0; i < m_nParamNbr; i++)
            {
                m_tabParam[i] = null;
            }
            m_nParamNbr = 0;
        }

        public void PrepareAddParams(int nNbrParam)
        {
            Reset();
            if (nNbrParam > m_nParamListsize)
            {
                // Size 20 asked for 25 becomes max(25, 40) = 40; Reset has already cleared the old
                // contents.
                m_nParamListsize = Math.Max(nNbrParam, 2 * m_nParamListsize);
                m_tabParam = new object[m_nParamListsize];
            }

        }
        public void AddParam(object o)
        {
            // There is no bound check, so adding past the capacity set by PrepareAddParams throws
            // IndexOutOfRangeException.
            m_tabParam[m_nParamNbr] = o;
            m_nParamNbr++;
        }

        public object GetParam(int nIndice)
        {
            return m_tabParam[nIndice];
        }

        public int nGetParamNbr()
        {
            return m_nParamNbr;
        }
    }
}
