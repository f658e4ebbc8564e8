/*
 * Routes log messages through System.Diagnostics.Trace to a file, the console or the listeners
 * already registered, with helpers that add a timestamp, the calling method or source location,
 * exception text or an object's property values. Init picks the destination, replaces the Trace
 * listeners and sets the shared static flags; WriteForce and WriteDebug call it before every
 * entry, and it does nothing once a call has marked the state initialized. Every public write
 * helper formats its text, then goes through InternalWrite, which uses isForceOutputLog to pick
 * WriteForce or the DEBUG-only WriteDebug; both drop the entry unless needOutputLog is set. UnInit
 * closes the file listener and clears the flags so that Init can run again.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Diagnostics;

namespace Thirdpartyapp_launcher.LogHelper
{
    /// <summary>
    /// All state lives in static fields shared by every caller in the process, and the flags are
    /// plain fields read and written without locking.
    /// </summary>
    public static class LogHelper
    {
        #region 各种格式用的定数
        //用于调用函数的执行语句 
        private const string FormatWithTwoParams = "[{0}] {1} ";

        //增加了输出时间信息的格式 
        private const string FormatTimeWithMilliSecond = "HH:mm:ss fff";
        
        //有方法名称的输出 
        private const string FormatWithMethodResult = "Method:{0} | result:{1}";
        /// <summary>
        /// For example, method "Open", ret -1 and parms "path=x" give "Method:Open | result:-1 |
        /// parms:path=x".
        /// </summary>
        private const string FormatWithMethodResultAndParms = "Method:{0} | result:{1} | parms:{2}";
        #endregion
        #region log输出设置
        /// <summary>
        /// 要不要输出log 
        /// </summary>
        static bool needOutputLog = false;

        /// <summary>
        /// 是否已经初始化了log 
        /// </summary>
        static bool isInitialized = false;

        /// <summary>
        /// 强制必须输出 
        /// </summary>
        static bool isForceOutputLog = false;

        /// <summary>
        /// 指定必须输出时间信息 
        /// </summary>
        static bool isWithDateTime = false;

        /// <summary>
        /// 输出到文件的listener，UnInit时关闭
        /// </summary>
        static TextWriterTraceListener textListener = null;

        /// <summary>
        /// 输出log的方式 
        /// </summary>
        public enum LogDest
        {
            /// <summary>
            /// None silences output, Debugger keeps the current listeners, File truncates the log
            /// file, FileAppend appends to it, and Console writes to standard output.
            /// </summary>
            None,
            Debugger,
            File,
            FileAppend,
            Console
        }

        /// <summary>
        /// 指定log输出的初始化参数
        /// </summary>
        /// <param name="logPath">
        /// 文件名
        /// 包括环境变量的文件路径
        /// 指定为空时不设置文件路径
        /// </param>
        /// <param name="logDestination">未使用</param>
        /// <param name="logDest">log的输出先，默认为输出到文件</param>
        /// <param name="autoflash">log是否自动刷新</param>
        public static void Init(string logPath = "", string logDestination = @".\log.log", LogDest logDest = LogDest.File, bool autoflash = true)
        {
            // Once a call has set isInitialized, later calls are ignored whatever their arguments,
            // so changing the destination needs UnInit first.
            if (isInitialized)
                return;

            // Set before the switch, so it also applies to the None and Debugger cases; with true,
            // every Trace write flushes the listeners.
            Trace.AutoFlush = autoflash;
            switch (logDest)
            {
                case LogDest.None:
                    {
                        // needOutputLog stays false here, so WriteForce and WriteDebug return
                        // before writing anything.
                        Trace.Listeners.Clear();
                        isInitialized = true;
                        return;
                    }

                // Debugger keeps the existing Trace listeners, so output goes to whatever is
                // already registered. isForceOutputLog stays false, which means Write prints
                // only in a DEBUG build until SetForceOutput(true) is called.
                case LogDest.Debugger:
                    {
                        isInitialized = true;
                        needOutputLog = true;
                        return;
                    }
                // File and FileAppend both leave the switch and continue to the path handling
                // below; they differ only in the FileMode chosen when the file is opened.
                case LogDest.File:
                    {
                        Trace.Listeners.Clear();
                        break;
                    }

                case LogDest.FileAppend:
                    {
                        Trace.Listeners.Clear();
                        break;
                    }

                // Console, like a file destination, turns on isForceOutputLog, so entries are
                // written in every build.
                case LogDest.Console:
                    {
                        Trace.Listeners.Clear();
                        TextWriterTraceListener console = new TextWriterTraceListener(System.Console.Out);
                        Trace.Listeners.Add(console);

                        isInitialized = true;
                        needOutputLog = true;
                        isForceOutputLog = true;
                        return;
                    }

                // Reached only by a value cast from outside the enum; isInitialized stays false,
                // so the next write runs Init again.
                default:
                    {
                        Trace.WriteLine("### Wrong log destination! ###");
                        return;
                    }
            }

            #region 判断文件名是否合法
            // The write methods call Init with no arguments, which clears the listeners and stops
            // here without setting any flag, so no entry is written until an explicit Init with a
            // usable path succeeds.
            if (string.IsNullOrEmpty(logPath))
                return;

            char[] chars = logPath.ToCharArray();
            if (chars.Any(o => Path.GetInvalidPathChars().Contains(o)))
                return;

            char[] fileNameChars = Path.GetFileName(logPath).ToCharArray();
            if (fileNameChars.Any(o => Path.GetInvalidFileNameChars().Contains(o)))
                return;
            #endregion

            #region 设置输出路径
            // Expands environment variables, so "%TEMP%\app\run.log" becomes the full path under
            // the temp folder.
            if (logPath.Contains('%'))
            {
                logPath = Environment.ExpandEnvironmentVariables(logPath);
            }

            // A relative path such as "logs\run.log" has no root and is resolved against the
            // application base directory; "\logs\run.log" has a root and is left as it is.
            if (string.IsNullOrEmpty(Path.GetPathRoot(logPath)))
            {
                logPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, logPath);
            }
            #endregion

            try
            {
                #region 创建路径
                if (!Directory.Exists(Path.GetDirectoryName(logPath)))
                    Directory.CreateDirectory(Path.GetDirectoryName(logPath));
                #endregion

                // FileShare.ReadWrite lets other readers open the file while the listener holds
                // it.
                FileStream fs = File.Open(logPath, logDest == LogDest.File ? FileMode.Create : FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                
                //将TextWriterTraceListener加入到Listeners集合以监听输出 
                textListener = new TextWriterTraceListener(fs);
                Console.WriteLine("text : {0}", textListener);
                Trace.Listeners.Add(textListener);
            }
            catch (Exception ex)
            {
                // The listeners were cleared above, so this exception only reaches listeners that
                // have been added since, if any.
                Trace.Write(ex);
            }

            // A file destination, like Console, turns on isForceOutputLog; this is what lets
            // Write reach WriteForce.
            needOutputLog = true;
            // These flags are set even when opening the file failed, so later entries pass the
            // checks but no file listener receives them.
            isInitialized = true;
            isForceOutputLog = true;
        }

        /// <summary>
        /// 取消输出log
        /// </summary> 
        public static void UnInit()
        {
            // UnInit flushes pending output, then removes and closes the file listener, which
            // releases the log file. Other listeners stay registered; the next Init clears them for
            // every destination except Debugger.
            Trace.Flush();
            if (textListener != null)
            {
                Trace.Listeners.Remove(textListener);
                textListener.Close();
                textListener = null;
            }
            needOutputLog = false;
            isInitialized = false;
            isForceOutputLog = false;
            isWithDateTime = false;
        }

        /// <summary>
        /// 强制输出设置
        /// </summary>
        /// <param name="forceoutput">true时强制输出log</param>
        public static void SetForceOutput(bool forceoutput)
        {
            isForceOutputLog = forceoutput;
        }

        /// <summary>
        /// 强制输出时间设置
        /// </summary>
        /// <param name="withdatetime">
        /// true时输出时间信息
        /// </param>
        public static void SetFocceWithDateTime(bool withdatetime)
        {
            // Only Write checks this flag; WriteWithTime and the helpers built on it always use
            // their own short timestamp.
            isWithDateTime = withdatetime;
        }
        #endregion

        /// <summary>
        /// 只写入log 
        /// </summary>
        /// <param name="format">文字</param>
        /// <param name="args">引数</param>
        [Conditional("DEBUG")]
        private static void WriteDebug(string format, params object[] args)
        {
           // [Conditional("DEBUG")] removes every call to this method, including this Init, from
           // builds without the DEBUG symbol.
           Init(); //log输出的初始化 

            //由isNeedLog来决定是否真的输出log 
            if (!needOutputLog)
                return;

            try
            { //尝试输出log 
                // Replaces null elements in the caller's own array, so Write("a={0} b={1}", 1,
                // null) logs "a=1 b=Null" rather than an empty value.
                CheckNullParms(args);//如果参数里数null就把参数置换成string"Null" 
                Trace.WriteLine(string.Format(format, args));
            }
            catch (Exception e)
            {
                Trace.Write(e);//如果有异常进入catch部分并输出异常 
            }
            finally
            {
            }
        }

        /// <summary>
        /// 强制写入log 
        /// </summary>
        /// <param name="format">文字</param>
        /// <param name="args">引数</param>
        private static void WriteForce(string format, params object[] args)
        {
            Init(); //log输出的初始化 

            //由isNeedLog来决定是否真的输出log 
            if (!needOutputLog)
                return;

            // A format error, such as "{1}" with one argument, is caught, and the exception text
            // is traced in place of the entry.
            try
            { //尝试输出log 
                CheckNullParms(args);//如果参数里数null就把参数置换成string"Null" 
                Trace.WriteLine(string.Format(format, args));
            }
            catch (Exception e)
            {
                Trace.Write(e);//如果有异常进入catch部分并输出异常 
            }
            finally
            {
            }
        }

        /// <summary>
        /// 当需要输出时间信息的时候调 
        /// </summary>
        /// <param name="format"></param>
        /// <param name="args"></param>
        public static void Write(string format, params object[] args)
        {
            // With the date flag set, the message is formatted first and then wrapped as "[date
            // time] message".
            if (isWithDateTime)
            {
                WriteWithDateTime(format, args);
            }
            else
            {
                InternalWrite(format, args);
            }
        }

        /// <summary>
        /// 只写入log
        /// </summary>
        /// <param name="format"></param>
        /// <param name="args"></param>
        private static void InternalWrite(string format, params object[] args)
        {
            // When isForceOutputLog is false, the entry is written in a DEBUG build only. All
            // public write methods end up here.
            if (isForceOutputLog)
            {
                WriteForce(format, args);
            }
            else
            {
                WriteDebug(format, args);
            }
        }

        #region 输出时间系
        /// <summary>
        /// 输出带有时间信息的log 
        /// </summary>
        /// <param name="info"></param>
        public static void WriteWithTime(string info)
        {
            // For example, "started" at 14:03:07.042 becomes "[14:03:07 042] started".
            Write2Test(DateTime.Now.ToString(FormatTimeWithMilliSecond), info);
        }

        /// <summary>
        /// 输出带有时间信息的log 
        /// </summary>
        /// <param name="format"></param>
        /// <param name="args"></param>
        public static void WriteWithTime(string format, params object[] args)
        {
            try
            {
                CheckNullParms(args);
                // The message is formatted once here; the result is then passed as an argument, so
                // any braces it contains are not parsed again.
                WriteWithTime(string.Format(format, args));
            }
            catch (Exception e)
            {
                //tirce输出 
                Trace.Write(e);
            }
            finally
            {
            }
        }

        /// <summary>
        /// 输出当时的时间
        /// </summary>
        /// <param name="info"></param>
        public static void WriteWithDateTime(string info)
        {
            // DateTime.Now.ToString() uses the current culture's general date and time format, so
            // the prefix differs between machines.
            Write2(DateTime.Now.ToString(), info, FormatWithTwoParams);
        }

        /// <summary>
        /// 输出当时的时间
        /// </summary>
        /// <param name="format"></param>
        /// <param name="args"></param>
        public static void WriteWithDateTime(string format, params object[] args)
        {
            try
            {
                CheckNullParms(args);
                WriteWithDateTime(string.Format(format, args));
            }
            catch (Exception e)
            {
                Trace.Write(e);
            }
        }
        #endregion

        #region ===有方法名称,文件名等输出系统===

        /// <summary>
        /// 输出调用函数的名称
        /// </summary>
        public static void WriteWithMethod()
        {
            // GetExecutingMethodName skips the LogHelper frames, so the entry names the method
            // that called WriteWithMethod, as Namespace.Type.Method.
            WriteWithTime(GetExecutingMethodName());
        }

        /// <summary>
        /// 输出调用函数的名称
        /// </summary>
        /// <param name="info"></param>
        public static void WriteWithMethod(string info)
        {
            WriteWithTime(string.Format("{0} | {1}", GetExecutingMethodName(), info));
        }

        /// <summary>
        /// 在指定的方法名中输出返回值
        /// </summary>
        /// <param name="method"></param>
        /// <param name="ret"></param>
        public static void WriteWithMethodResult(string method, int ret)
        {
            // For example, ("Open", 0) logs "[time] Method:Open | result:0".
            WriteWithTime(string.Format(FormatWithMethodResult, method, ret));
        }

        /// <summary>
        /// 输出指定函数和文件名称
        /// </summary>
        /// <param name="info"></param>
        public static void WriteWithFileInfo(string info)
        {
            // Produces "file(line) | Type.Method | info"; without debug symbols the file name is
            // empty and the line is 0.
            WriteWithTime(string.Format("{0} | {1} ", GetExecutingInfo(), info));
        }

        /// <summary>
        /// 输出指定方法名和返回值和参数
        /// </summary>
        /// <param name="method"></param>
        /// <param name="ret"></param>
        /// <param name="format"></param>
        /// <param name="args"></param>
        public static void WriteWithMethodResult(string method, int ret, string format, params object[] args)
        {
            CheckNullParms(args);
            // The inner format runs first and its result fills the parms slot of
            // FormatWithMethodResultAndParms.
            WriteWithTime(string.Format(FormatWithMethodResultAndParms, method, ret,
                               string.Format(format, args)));
        }
        #endregion

        /// <summary>
        /// 输出exception 
        /// </summary>
        /// <param name="ex"></param>
        public static void WriteException(Exception ex)
        {
            WriteException(ex, string.Empty);
        }

        /// <summary>
        /// 输出异常
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="caption"></param>
        public static void WriteException(Exception ex, string caption)
        {
            if (ex == null)
                return;

            // The caption comes first and the exception text on the next line; with an empty
            // caption the entry starts with a line break after the timestamp.
            StringBuilder sb = new StringBuilder(caption);
            sb.AppendLine();
            sb.Append(ex.ToString());

            if (ex.InnerException != null)
            {
                sb.AppendLine();
                sb.Append(ex.InnerException.ToString());
            }

            WriteWithTime(sb.ToString());
        }

        /// <summary>
        /// 遍历输出属性
        /// </summary>
        /// <param name="obj"></param>
        public static void WriteObject(object obj)
        {
            if (obj == null)
                return;

            foreach (PropertyInfo property in obj.GetType().GetProperties())
            {
                // Indexers are skipped because reading them needs index arguments; each other
                // public property is written as "Name = value".
                if (property.GetIndexParameters().Length == 0)
                    Write2(property.Name, property.GetValue(obj, null), "{0} = {1}");
            }
        }

        /// <summary>
        /// 输出bool的值
        /// </summary>
        /// <param name="condition"></param>
        /// <param name="trueMessage">true的场合输出的string</param>
        /// <param name="falseMessage">false的场合输出的string</param>
        public static void WriteIf(bool? condition, string trueMessage, string falseMessage)
        {
            // A null condition logs the text "Null" instead of either message.
            if (condition == null)
            {
                WriteWithTime("Null");
            }
            else if (condition.Value)
            {
                WriteWithTime(trueMessage);
            }
            else
            {
                WriteWithTime(falseMessage);
            }
        }

        /// <summary>
        /// 是true的时候输出value
        /// </summary>
        /// <param name="condition"></param>
        /// <param name="value">传入的值</param>
        public static void WriteIf(bool? condition, object value)
        {
            if (condition == null)
            {
                WriteWithTime("Null");
            }
            else if (condition.Value)
            {
                // A false condition writes nothing.
                WriteWithTime(value.ToString());
            }
        }

        /// <summary>
        /// 输出两个参数
        /// </summary>
        /// <param name="param1"></param>
        /// <param name="param2"></param>
        public static void Write2Test(object param1, object param2)
        {
            Write2(param1, param2, "[{0}] {1}");
        }

        /// <summary>
        /// 输出几个参数作为的对象
        /// </summary>
        /// <param name="param1"></param>
        /// <param name="param2"></param>
        /// <param name="format"></param>
        private static void Write2(object param1, object param2, string format)
        {
            // The two values are wrapped in a fresh array, so an argument that is itself an array
            // is kept as one value and not spread over the placeholders.
            InternalWrite(format, new object[] { param1, param2 });
        }

        #region NeedPrint
        [Conditional("DEBUG")]
        private static void Print<T>(System.Linq.Expressions.Expression<Func<T>> expression)
        {
            // The expression body must be a member access such as () => count; any other shape
            // makes this cast throw.
            var inputString = ((System.Linq.Expressions.MemberExpression)expression.Body).Member.Name;

            string outputString;
            try
            {
                // Compiles and runs the expression to read the current value; a null value throws
                // on ToString and is logged as "null".
                outputString = expression.Compile().Invoke().ToString();
            }
            catch (NullReferenceException)
            {
                outputString = "null";
            }

            Write2(inputString, outputString, "{0} = {1}");
        }
        #endregion

        #region 内部实现用的方法
        /// <summary>
        /// 获得调用方法名
        /// </summary>
        /// <returns></returns>
        private static string GetExecutingMethodName()
        {
            string returnValue = "Unknown";

            // Built with false, so no file or line information is loaded for this walk.
            System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace(false);
            for (int i = 0; i < stackTrace.FrameCount; i++)
            {
                System.Diagnostics.StackFrame stackFrame = stackTrace.GetFrame(i);
                System.Reflection.MethodBase methodBase = stackFrame.GetMethod();
                // Frames are walked from the innermost outward, and the first one declared outside
                // LogHelper is taken as the caller; "Unknown" is returned if none is found.
                if (methodBase.DeclaringType != typeof(LogHelper))
                {
                    returnValue = methodBase.DeclaringType.FullName + "." + methodBase.Name;
                    break;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// 获得文件名
        /// </summary>
        /// <returns></returns>
        private static string GetExecutingInfo()
        {
            string returnValue = "Unknown";

            StringBuilder sb = new StringBuilder();

            // Built with true, so frames carry file names and line numbers when symbol files are
            // available.
            System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace(true);
            for (int i = 0; i < stackTrace.FrameCount; i++)
            {
                System.Diagnostics.StackFrame stackFrame = stackTrace.GetFrame(i);
                System.Reflection.MethodBase methodBase = stackFrame.GetMethod();
                if (methodBase.DeclaringType != typeof(LogHelper))
                {
                    sb.AppendFormat("{0}", stackFrame.GetFileName());
                    sb.AppendFormat("({0}) ", stackFrame.GetFileLineNumber());
                    sb.AppendFormat("| {0}.{1}", methodBase.DeclaringType.FullName, methodBase.Name);
                    returnValue = sb.ToString();
                    break;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// 输出参数
        /// </summary>
        /// <param name="args"></param>
        private static void CheckNullParms(object[] args)
        {
            // Changes the array in place, and the formatting code then reads the replaced values.
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == null)
                    args[i] = "Null";
            }
        }
        #endregion

    }
}
