/*
 * Defines context objects that carry a dialog's chosen settings to a range operation.
 * DlgRangeOperationBase holds source and destination range strings and two events: the pre-process
 * event hands handlers an Excel Range, and the post-process event carries an IsModified flag and
 * an output object. Subclasses add per-operation options such as enum choices, picture size and
 * placement, or highlight color. FastTypeParamsDlgContext stands apart, holding a type name, a
 * string-to-string argument map and a description.
 */
using System;
using System.Collections.Generic;

namespace GarroZa
{
    public class DlgPreProcessEventArgs : EventArgs
    {
        public Microsoft.Office.Interop.Excel.Range DataRangeObject { get; set; }
    }

    public class DlgPostProcessEventArgs : EventArgs
    {
        /// <summary>
        /// 事件执行完毕之后，是否需要更改Excel内容
        /// </summary>
        public bool IsModified { get; set; }
        /// <summary>
        /// 回调函数传出的数据
        /// </summary>
        public object Data { get; set; }
    }

    public class DlgRangeOperationBase
    { 

        public event EventHandler<DlgPreProcessEventArgs> PreProcessEvent;

        /// <summary>
        /// Handlers receive the dialog object as sender, so they can read the dialog's settings
        /// alongside the Range in the args.
        /// </summary>
        public void OnPreProcessEvent(object dlg, DlgPreProcessEventArgs e)
        {
            // The null-conditional invoke makes raising with no subscribers a no-op instead of a
            // NullReferenceException.
            PreProcessEvent?.Invoke(dlg, e);
        }

        public event EventHandler<DlgPostProcessEventArgs> PostProcessEvent;

        public void OnPostProcessEvent(object dlg, DlgPostProcessEventArgs e)
        {
            PostProcessEvent?.Invoke(dlg, e);
        }

        /// <summary>
        /// Both range strings start empty rather than null, so readers can use them without a null
        /// check.
        /// </summary>
        public string SourceRange { get; set; } = string.Empty;
        public string DestRange { get; set; } = string.Empty;
    }

    public class FastTypeParamsDlgContext
    {
        /// <summary>
        /// Args has no initializer and stays null until a caller assigns it.
        /// </summary>
        public EnumFastTypeDataType DataType { get; set; }

        /// <summary>
        /// 快速输入类型名称标识
        /// </summary>
        public string TypeName { get; set; }

        /// <summary>
        /// 函数调用参数
        /// </summary>
        public Dictionary<string, string> Args { get; set; }

        public string Description { get; set; }
    }

    public class ExtractRemoveStringDlgContext : DlgRangeOperationBase
    {
        public EnumExtractRemoveStringOperation Operation { get; set; }
        /// <summary>
        /// Options has no initializer, so it is null until assigned; iterate it only after setting
        /// it.
        /// </summary>
        public List<EnumExtractionOptions> Options { get; set; }
    }

    public class IDCardMaskingDlgContext : DlgRangeOperationBase
    { 
        public EnumMaskIDCardType MaskType { get; set; }
    }

    public class IDCardOperationsDlgContext : DlgRangeOperationBase 
    {
        public EnumIDCardOperationType OperationType { get; set; }
    }

    public class ExtractUserNameDlgContext : DlgRangeOperationBase 
    {
        public string SplitStr { get; set; } = string.Empty;
    }

    public class BatchInsertPictureDlgContext : DlgRangeOperationBase
    {
        /// <summary>
        /// 图片插入大小模式：跟单元格一模一样，指定大小，指定宽度高度
        /// </summary>
        public EnumInsertPictureSizeMode PictureSizeMode { get; set; } = EnumInsertPictureSizeMode.CellSize;
        
        /// <summary>
        /// 插入图片的宽度
        /// </summary>
        public float PictureWidth { get; set; }

        /// <summary>
        /// 图片插入的高度
        /// </summary>
        public float PictureHeight { get; set; }

        /// <summary>
        /// 图片批量插入的位置：左边单元格、右侧单元格、上侧单元格、下侧单元格、覆盖原有单元格等
        /// </summary>
        public EnumInsertPicturePosition InsertPosition { get; set; } = EnumInsertPicturePosition.RightCell;

        /// <summary>
        /// 图片所在的文件夹
        /// </summary>
        public string PicturesDirectory { get; set; } = "";

        /// <summary>
        /// 是否根据范围自动调整行高列宽
        /// </summary>
        public bool AutoFitCellSize { get; set; } = false;

        /// <summary>
        /// Defaults to false, like AutoFitCellSize; the size mode defaults to CellSize and the
        /// position to RightCell.
        /// </summary>
        public bool ShowAnnotation { get; set; } = false;
    }

    public class HighlightCellDlgContext : DlgRangeOperationBase
    {
        public EnumHighlightCellShowStyle HighlightCellShowStyle { get; set; }

        /// <summary>
        /// Highlighting uses LightGray unless a caller sets another color.
        /// </summary>
        public System.Drawing.Color HighlightCellColor { get; set; } = System.Drawing.Color.LightGray;
    }

    /// <summary>
    /// Adds no members, so it carries only the inherited range strings and events.
    /// </summary>
    public class ExtractRemoverDlgContext : DlgRangeOperationBase { }

}
