/*
 * Declares a delegate type for operations that take a source range address and a result range
 * address and return whether anything changed together with an error code.
 */
using CyroTra;
using Newtonsoft.Json.Linq;
using Serilog;
using Newtonsoft.Json;
using Microsoft.Office.Interop.Excel;
using static GarroZa.RangeHelper;
namespace GarroZa
{
    public partial class ExcelFunctions
    {
        public delegate (bool isChanged, CyroTra.RespErrorCode rcode) OneRangeForlumasFuncDelegate(string srcRangeAddress, string setResultRangeAddress);
    }
}
