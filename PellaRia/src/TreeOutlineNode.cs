using PellaRia;
using System.Collections.Generic;
using Microsoft.Office.Interop.Word;
using CyroTra;
using Serilog;

namespace PellaRia
{
    /// <summary>
    /// 文档大纲节点
    /// </summary>
    public class TreeOutlineNode
    {
        /// <summary>
        /// 大纲标题
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 大纲层级，默认从0开始
        /// </summary>
        public int Level { get; set; }

        /// <summary>
        /// 大纲段落索引
        /// </summary>
        public int ParagraphIndex { get; set; }

        /// <summary>
        /// 下级大纲
        /// </summary>
        public List<TreeOutlineNode> Children { get; set; }
    }
}
