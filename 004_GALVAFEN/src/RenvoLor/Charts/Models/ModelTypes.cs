using System;

namespace RenvoLor.Charts.Models
{
    /// <summary>
    /// The base of the view models that describe what a chart shows.
    /// </summary>
    public abstract class BaseDataViewModel : SynchronousObject
    {
        public string Title { get; set; }
    }

    /// <summary>
    /// Describes a property in the chart's settings panel.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PropertyDescriptionAttribute : Attribute
    {
        public PropertyDescriptionAttribute(string description)
        {
            Description = description;
        }

        public string Description { get; }

        public string Category { get; set; }

        public string SubCategory { get; set; }
    }

    /// <summary>
    /// How a condition joins the ones before it.
    /// </summary>
    public enum ConditionSpliceTypes
    {
        And,
    }

    public enum ConditionJudgmentTypes
    {
        Equal,
        Greater,
    }

    public enum SupportDataTypes
    {
        String,
        Number,
        Date,
    }

    public enum DateGranularitys
    {
        Year,
        Month,
        Day,
        Second,
    }

    public enum PercenptionTypes
    {
        None,
    }

    public enum CountModes
    {
        None,
        Sum,
        Max,
    }

    public enum OrderTypes
    {
        None,
        Ascending,
        Descending,
    }

    public enum LevelTypes
    {
        None,
    }

    public enum UserTypes
    {
        None,
    }

    public enum QueryTypes
    {
        None,
        Group,
        Measure,
    }

    /// <summary>
    /// Where a column's data comes from.
    /// </summary>
    public class EndpointInfo
    {
    }
}
