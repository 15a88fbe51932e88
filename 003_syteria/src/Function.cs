/*
 * Holds AutoCAD drawing data in plain property classes and adds extension helpers for geometry and
 * MText. drawingInfo keeps title-block fields and two corner points, RecPolyline keeps only two
 * corners, and recText keeps a text string, a name and X/Y scale bounds; none of these classes
 * computes anything. CoordinateConverter moves points into the current UCS, measures a line in the
 * XY plane, and strips formatting codes from raw MText contents. The MText pass collects tokens on
 * a stack and hands each closed brace group to a helper. netInterfcae reports a usage-time count
 * over HTTP and ignores the reply.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using System.Collections.Generic;
using System.IO;
namespace syteria
{
    /// <summary>
    /// Title-block values are held as strings. pmin and pmax hold two corner points.
    /// </summary>
    public class drawingInfo
    {
        public int dID
        {
            get;
            set;
        }
        public string drawingNumber
        {
            get;
            set;
        }
        public string drawingName
        {
            get;
            set;
        }
        public string dMaterial
        {
            get;
            set;
        }
        public string dGravity
        {
            get;
            set;
        }
        public string dSize
        {
            get;
            set;
        }
        public string drawer  //绘制
        {
            get;
            set;
        }
        public string drawdate   //绘制--日期
        {
            get;
            set;
        }
        public string dscale   //比例
        {
            get;
            set;
        }
        public Autodesk.AutoCAD.Geometry.Point3d pmin
        {
            get;
            set;
        }
        public Autodesk.AutoCAD.Geometry.Point3d pmax
        {
            get;
            set;
        }
        public string customer1
        {
            get; set;
        }
        public string customer2
        {
            get; set;
        }
        public string customer3
        {
            get; set;
        }
        public string customer4
        {
            get; set;
        }
        public string customer5
        {
            get; set;
        }
        public string customer6
        {
            get; set;
        }
        public string customer7
        {
            get; set;
        }
        public string customer8
        {
            get; set;
        }
        public string customer9
        {
            get; set;
        }
        public string customer10
        {
            get; set;
        }
        public string version
        {
            get;
            set;
        }
    }
    public class RecPolyline
    {
        public Autodesk.AutoCAD.Geometry.Point3d pmin
        {
            get;
            set;
        }
        public Autodesk.AutoCAD.Geometry.Point3d pmax
        {
            get;
            set;
        }
    }
    public static class CoordinateConverter
    {
        public static Autodesk.AutoCAD.Geometry.Point3d Wcs2Ucs(this Point3d point) //从一般坐标转用户坐标
        {
            // Needs an open active document, and reads that document's current UCS on every call,
            // so the result follows whatever UCS is set at that moment.
            var editor = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
            // CurrentUserCoordinateSystem maps UCS coordinates to WCS, so its inverse takes a WCS
            // point into UCS; when the UCS equals the WCS the point comes back unchanged.
            return point.TransformBy(editor.CurrentUserCoordinateSystem.Inverse());
        }
        public static double Length(this Line l1) //计算线段长度
        {
            double d = 0;
            // Only X and Y are used, so Z is ignored: start (0,0,0) and end (3,4,5) give 5, not
            // the 3D length.
            d = Math.Sqrt(Math.Pow(l1.StartPoint.X - l1.EndPoint.X,2)+Math.Pow( l1.StartPoint.Y - l1.EndPoint.Y,2));
            return d;
        }
        public static string GetMTextContents2(this string str) //获取mtext内容
        {
            //头尾各加一个{}
            str = "{" + str + "}";
            // Tokens are one plain character or a backslash plus the next character; each "}"
            // collapses everything back to its matching "{" into cleaned tokens.
            Stack<string> stack = new Stack<string>();
            Queue<string> tmpQueue = new Queue<string>();

            //利用栈的特性: 字符压栈 when ("}")=> 出栈直到('{')
            while (str.Length > 0)
            {
                // Because an escape is read as a two-character token, "\{" and "\}" never match
                // the single-character brace checks and stay literal text.
                int offset = (str[0] == '\\') ? 2 : 1;
                if (offset == 1 && str[0] == '}')
                {
                    Stack<string> tmpStack = new Stack<string>();
                    //pop出栈 直到遇到{ 然后用tmpStack 保存 这样可以确保内容顺序不变
                    while (stack.Peek() != "{")
                    {
                        // Pushing onto tmpStack reverses the popped tokens, so its top is the
                        // earliest token of the group, which is the order _CmtextQPop reads them
                        // in.
                        tmpStack.Push(stack.Pop());
                    }
                    //pop掉 {
                    stack.Pop();

                    //解析出tmpStack
                    tmpQueue = _CmtextQPop(tmpStack);
                    // The cleaned tokens go back on the main stack as plain content, so an
                    // enclosing group closed later processes them again without their codes.
                    while (tmpQueue.Count > 0)
                    {
                        stack.Push(tmpQueue.Dequeue());
                    }
                }
                else
                {
                    stack.Push(str.Substring(0, offset));
                }
                str = str.Substring(offset);
            }
            string returnStr = "";
            // Enumerating a Stack runs from the newest token to the oldest, so prepending each one
            // restores the original left-to-right order.
            foreach (string s in stack)
            {
                //长度为1的一般是字母 直接加到返回值前面
                if (s.Length == 1)
                {
                    returnStr = s + returnStr;
                }
                else
                {
                    // Multi-character tokens lose their first character, so "\{" becomes "{" and
                    // "\\" becomes a single backslash.
                    returnStr = s.Substring(1) + returnStr;
                }
            }
            return returnStr;
        }
        /// <summary>
        /// Reads one brace group from earliest to latest token and returns the tokens to keep,
        /// dropping format codes and reshaping stacked text.
        /// </summary>
        private static Queue<string> _CmtextQPop(Stack<string> stack)
        {
            Queue<string> tmpQueue = new Queue<string>();
            while (stack.Count > 0)
            {
                string tmpStr = stack.Pop();
                //length 为1时 是字母数字
                if (tmpStr.Length == 1)
                {
                    tmpQueue.Enqueue(tmpStr);
                }
                else
                {
                    // The letter after the backslash is upper-cased, so "\f" and "\F" are handled
                    // alike; any code not listed in the switch, such as "\P", is dropped as just
                    // its two characters.
                    char key = tmpStr.Substring(1).ToUpper()[0];

                    switch (key) //取第二位字符 
                    {
                        // Example: "{\fArial|b0;Hello}" pops "\f", then discards "A", "r", … up to
                        // and including ";", leaving "Hello".
                        case 'A':
                        case 'C':
                        case 'F':
                        case 'H':
                        case 'Q':
                        case 'T':
                        case 'W':
                        {
                                // A format code runs to its ';', and it is dropped with its value.
                                do
                                {

                                } while (stack.Pop() != ";");
                                break;
                        }
                        // These escapes are kept as tokens; the final join turns "\\", "\{" and
                        // "\}" into their literal character.
                        case 'U':
                        case '\\':
                        case '{':
                        case '}':
                        {
                                tmpQueue.Enqueue(tmpStr);
                                break;
                        }
                        //堆叠控制  \S+1/1000;
                        case 'S':
                        {
                                // The stacked part is wrapped in "{" and "}" tokens, and each "^"
                                // or "\^" separator becomes a "}{" token between upper and lower
                                // text.
                                string tmpStr1 = "";
                                tmpQueue.Enqueue("{");
                                // The stacked text runs to its ';', like a format code.
                                while (stack.Count > 0 && (tmpStr1 = stack.Peek()) != ";")
                                {
                                    if (tmpStr1 == "\\^" || tmpStr1 == "^")
                                    {
                                        stack.Pop();
                                        tmpQueue.Enqueue("}{");
                                    }
                                    else
                                    {
                                        tmpQueue.Enqueue(stack.Pop());
                                    }
                                    // The stacked text can end at the end of the group without a
                                    // ";", so the loop stops when no tokens are left.
                                    if (0 == stack.Count)
                                    {
                                        break;
                                    }
                                }
                                tmpQueue.Enqueue("}");
                                // Consumes the closing ";" when there is one, so it is not output
                                // as text.
                                if (stack.Count > 0)
                                {
                                    stack.Pop();
                                }
                                break;
                        }
                    }

                }
            }
            return tmpQueue;
        }
    }
    public class recText
    {
        public string textContent
        {
            get;
            set;
        }
        public string imeName
        {
            get;
            set;
        }
        public double minScaleX
        {
            get;
            set;
        }
        public double minScaleY
        {
            get;
            set;
        }
        public double  maxScaleX
        {
            get;
            set;
        }
        public double  maxScaleY
        {
            get;
            set;
        }
    }
    public class netInterfcae
    { 
               public void sendLogTime(int numseconds)
        {
            // Any failure, including the one-second timeout or a reply without "Result", is caught
            // and discarded, so the caller never sees an error.
            try
            {
                string url = "http://logs.example/uploadLogFiles?id=";
                // The id comes from GlobalV.ucId and is appended without URL encoding; the seconds
                // value follows as a second query parameter.
                url += GlobalV.ucId+"&seconds="+ numseconds;
                var request = System.Net.WebRequest.Create(url) as System.Net.HttpWebRequest;
                // Timeout is in milliseconds, so a slow server makes GetResponse throw after one
                // second.
                request.Timeout = 1000;
                request.Method = "GET";
                request.ContentType = "application/json";
                var respon = request.GetResponse() as System.Net.HttpWebResponse;
                var stream = respon.GetResponseStream();
                string result = string.Empty;
                var encoding = System.Text.Encoding.GetEncoding("utf-8");
                using (var reader = respon.GetResponseStream())
                {
                    var streamReader = new System.IO.StreamReader(reader, encoding);
                    result = streamReader.ReadToEnd();
                    // The reply must be a JSON object; its "Result" field is read as text.
                    var jobj = Newtonsoft.Json.Linq.JObject.Parse(result);
                    // Both the "OK" and "NO" branches are empty, so the reply has no effect beyond
                    // being parsed.
                    if (jobj["Result"].ToString()=="OK")
                    {
                        
                    }
                    else if (jobj["Result"].ToString()=="NO")
                    { 
                         
                    }

                }
            }
            catch (Exception ee) { }

        }

    }

}
