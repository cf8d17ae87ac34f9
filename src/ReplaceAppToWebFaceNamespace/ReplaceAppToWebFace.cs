using System;
using System.Text.RegularExpressions;

namespace ReplaceAppToWebFaceNamespace
{
    /// <summary>
    /// 表情符转换：网页编辑器的表情图片（/mis/simple_editor/emot/faceN.gif）与APP的文字表情（如[呵呵]）互换
    /// </summary>
    public class ReplaceAppToWebFace
    {
        //表情图片编号与APP文字表情的对照
        private static readonly string[,] face_list = {
            { "1", "[呵呵]" },
            { "2", "[嘻嘻]" },
            { "3", "[墨镜笑脸]" },
            { "4", "[震惊]" },
            { "5", "[鼓掌]" },
            { "6", "[睡着了]" },
            { "7", "[可爱]" },
            { "8", "[斜眼汗]" },
            { "10", "[不满]" },
            { "11", "[花痴]" },
            { "14", "[牛仔帽脸]" },
            { "15", "[晕头转向]" },
            { "16", "[翻白眼]" },
            { "17", "[肌肉]" },
            { "19", "[骂]" },
            { "20", "[衰]" },
            { "21", "[困惑]" },
            { "22", "[困扰]" },
            { "23", "[累]" },
            { "24", "[得意]" },
            { "25", "[哭]" },
            { "29", "[微笑亲亲]" },
            { "31", "[迷恋]" },
            { "32", "[汗]" },
            { "33", "[惊讶]" },
            { "34", "[安静]" },
            { "35", "[沉默]" },
            { "36", "[困]" },
            { "37", "[吓死了]" },
            { "38", "[打呵欠]" },
            { "40", "[折磨]" },
            { "43", "[嘻嘻]" },
            { "46", "[怒]" },
            { "47", "[偷笑]" },
            { "49", "[快哭了]" },
            { "51", "[不会吧]" },
            { "52", "[调皮]" },
            { "54", "[呕吐]" },
            { "55", "[可怜]" },
            { "57", "[大哭]" },
        };

        //网页表情图片所在目录
        private const string emot_path = "/mis/simple_editor/emot/";

        public ReplaceAppToWebFace()
        {
        }

        /// <summary>
        /// 网页表情图片换成APP文字表情，没有对照的图片保持原样
        /// </summary>
        public string GetReplaceWebToAppFace(string info)
        {
            if (info + "CS" == "CS")
            {
                return info;
            }
            return Regex.Replace(info, "<img[^>]*?/emot/face(\\d+)\\.gif[^>]*>", delegate (Match m)
            {
                string face_no = m.Groups[1].Value;
                for (int i = 0; i < face_list.GetLength(0); i++)
                {
                    if (face_list[i, 0] == face_no)
                    {
                        return face_list[i, 1];
                    }
                }
                return m.Value;
            }, RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// APP文字表情换成网页表情图片
        /// </summary>
        public string GetReplaceAppToWebFace(string info)
        {
            if (info + "CS" == "CS")
            {
                return info;
            }
            for (int i = 0; i < face_list.GetLength(0); i++)
            {
                info = info.Replace(face_list[i, 1], "<img src=\"" + emot_path + "face" + face_list[i, 0] + ".gif\" border=\"0\">");
            }
            return info;
        }
    }
}
