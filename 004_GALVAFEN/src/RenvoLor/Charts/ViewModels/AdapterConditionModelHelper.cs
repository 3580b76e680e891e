/*
 * Factory methods that build AdapterConditionModel trees. They make leaf conditions from a column
 * and a value, and group nodes whose CompoundConditions hold those leaves or conditions passed in.
 * The numeric overload sets SpliceType to And, and the string overload fixes JudgmentType to
 * Equal.
 */
using RenvoLor.Charts.Models;
using System.Collections.Generic;

namespace RenvoLor.Charts.ViewModels
{
    /// <summary>
    /// 过滤条件 适配器 辅助类
    /// </summary>
    public class AdapterConditionModelHelper
    {
        #region 2020-08-28
        /// <summary>
        /// 创建筛选器
        /// </summary>
        /// <param name="column"></param>
        /// <param name="judgmentObject"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static AdapterConditionModel GetCondition(DataColumnModel column, double judgmentObject, ConditionJudgmentTypes type)
        {
            return new AdapterConditionModel()
            {
                SpliceType = ConditionSpliceTypes.And,
                Column = column,
                JudgmentObject = judgmentObject,
                JudgmentType = type,
            };
        }
        #endregion

        /// <summary>
        /// 创建筛选器
        /// </summary>
        /// <param name="columns"></param>
        /// <param name="values"></param>
        /// <returns></returns>
        public static AdapterConditionModel GetConditions(List<DataColumnModel> columns, List<string> values)
        {
            // The group is returned even when no child gets added, so an empty column list gives
            // an empty group, not null.
            AdapterConditionModel acm = new AdapterConditionModel();

            // Columns and values pair up by position, so values needs at least as many entries as
            // columns or values[i] throws. Null columns are skipped: columns [A, null, C] with
            // values [1, 2, 3] give two children, A=1 and C=3.
            for (int i = 0; i < columns.Count; i++)
            {
                var column = columns[i];
                if (column == null)
                {
                    continue;
                }
                AdapterConditionModel condition = GetCondition(column, values[i]);

                acm.CompoundConditions.Add(condition);
            }
            return acm;
        }

        /// <summary>
        /// 创建条件
        /// </summary>
        /// <param name="column"></param>
        /// <param name="judgmentValue"></param>
        /// <returns></returns>
        public static AdapterConditionModel GetCondition(DataColumnModel column, string judgmentValue)
        {
            // No SpliceType is set, so the leaf keeps the enum's default value.
            return new AdapterConditionModel()
            {
                Column = column,
                JudgmentType = ConditionJudgmentTypes.Equal,
                JudgmentObject = judgmentValue,
            };
        }

        /// <summary>
        /// 根据复合条件创建筛选器
        /// </summary>
        /// <param name="acmList"></param>
        /// <returns></returns>
        public static AdapterConditionModel GetConditions(List<AdapterConditionModel> acmList)
        {
            // Unlike the column overload, a null or empty list returns null instead of an empty
            // group. Null entries inside the list are dropped.
            if (acmList == null || acmList.Count == 0)
            {
                return null;
            }
            AdapterConditionModel acm = new AdapterConditionModel();
            foreach (var item in acmList)
            {
                if (item == null)
                {
                    continue;
                }
                acm.CompoundConditions.Add(item);
            }
            return acm;
        }
    }
}
