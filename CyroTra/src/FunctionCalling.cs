/*
 * Checks a FunctionDefine before use and returns a RespErrorCode. It checks the id first, then
 * that every required argument name is present, then that each non-null argument value's runtime
 * type name matches its declared ArgType. Failures are logged through the logger taken from the
 * AppBaseCtx. Any exception inside the check yields ErrCodeUnknown.
 */
using Serilog;
using System;
using System.Linq;
using System.Net.Http;

namespace CyroTra
{
    public class FunctionCalling
    {
        private readonly AppBaseCtx _AppCtx;
        private readonly CyroTra.IniOperations _IniOp;
        private readonly Serilog.ILogger _AppLogger;



        /// <summary>
        /// Pulls the ini helper and the logger out of the context once, so appCtx must already have
        /// both set up.
        /// </summary>
        public FunctionCalling(AppBaseCtx appCtx)
        {
            _AppCtx = appCtx;

            _IniOp = appCtx.IniOp;
            _AppLogger = appCtx.AppLogger;
        }

        /// <summary>
        /// Converts through Convert.ChangeType; on failure it logs the stack trace and rethrows as
        /// ArgumentException, with the original exception inside.
        /// </summary>
        public T ConvertArg<T>(object argValue)
        {
            try
            {
                return (T)Convert.ChangeType(argValue, typeof(T));
            }
            catch (Exception e)
            {
                _AppLogger.Error($"Invalid arg value: {argValue}, ex: {e.StackTrace}");
                throw new ArgumentException($"Invalid argument value: {argValue}", e);
            }
        }
        public RespErrorCode IsValidFunction(FunctionDefine function)
        {
            // Stays ErrCodeUnknown unless the try block runs to its end, so an exception caught
            // below, including the ArgumentException from ConvertArg, returns this value.
            var ret = RespErrorCode.ErrCodeUnknown;
            try
            {
                // Formula functions skip the id check, so their FuncId need not be a FUNCTION_ID
                // value.
                if ( !System.Enum.IsDefined(typeof(FUNCTION_ID), function.FuncId) && function.FuncType != FunctionType.Formula ) {
                    _AppLogger.Error($"invalid function id: {function.FuncId}");
                    return RespErrorCode.InvalidFunctionId;
                }

                var args = function.Args;

                // With no args and no required names there is nothing to check.
                if ( (args == null || args.Count == 0) )
                {
                    if ((function.Required == null ||  function.Required.Count == 0))
                    {
                        return RespErrorCode.ErrCodeNoError;
                    }
                }

                // 第一步：检查所有必需字段是否都存在
                if ( function.Required != null && function.Required.Count > 0 )
                {
                    if (args == null || args.Count == 0) {
                        _AppLogger.Error("function miss args, func=" + function.ToJson());
                        return RespErrorCode.MissArgs;
                    }


                    foreach ( var fieldName in function.Required)
                    {
                        // Only key presence is tested here; a required argument whose value is
                        // null passes this and is also skipped by the type check below.
                        if ( !args.ContainsKey(fieldName) )
                        {
                            _AppLogger.Error("miss args, func:"+ function.ToJson() + ", miss:"+ fieldName);
                            return RespErrorCode.MissArgs;
                        }
                    }
                }

                if ( args != null && args.Count>0 )
                {
                    foreach (var f in args)
                    {
                        var argName = f.Key;

                        var argFields = f.Value;

                        var argValue = argFields.ArgValue;

                        var argType = argFields.ArgType;
                        if (argValue != null)
                        {
                            // 确保参数类型正确
                            dynamic checkedValue = ConvertArg<object>(argValue);

                            // The type name is lower-cased and tested by substring: an int value
                            // gives system.int32, which contains an ArgType of int or int32.
                            string valueType = checkedValue.GetType().ToString().ToLower();

                            if (!valueType.Contains(argType))
                            {
                                _AppLogger.Error("invalid arg type, func:" + function.ToJson()+", arg:"+argName+", type:"+ valueType);
                                return RespErrorCode.InvalidArgType;
                            }
                        }
                    }
                }
                ret = RespErrorCode.ErrCodeNoError;
            }
            catch ( Exception ex)
            {
                _AppLogger.Error(ex.StackTrace);
            }

            return ret;
        }
    }
}
