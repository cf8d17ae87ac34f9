/*
 * Reads an EDIFACT interchange, given either as a file path or as raw text, and writes it to SQL
 * Server as rows linked by ids. ParseAndSave first stores the UNB data and the raw text through
 * ParseInterchange. It then cuts the text into messages at each UNH and hands each one to
 * ParseSingleMessage. Each message gets its own connection and transaction: ParseMessageHeader
 * inserts one summary row, and ParseSegments inserts one row per segment plus extra rows for EQD
 * and LOC segments. The download file id and interchange id are kept in fields so every insert can
 * tag its rows with them, so ParseInterchange must run before any message is parsed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlClient;
using System.Text.RegularExpressions;

namespace EDIParser
{
    public class D95BParser
    {
        /// <summary>
        /// Read from the appSettings key connString in the constructor; every method opens its own
        /// connection with it.
        /// </summary>
        private string _connectionString;
        /// <summary>
        /// Set at the start of each ParseAndSave call and written into every row the class inserts,
        /// and used as the key of the file_content update.
        /// </summary>
        private string _download_file_id;//下载文件记录ID
        /// <summary>
        /// Holds the id returned by ParseInterchange. ParseSegments, ParseContainerInfo and
        /// ParseLocationInfo read it from here rather than from a parameter, so it must be assigned
        /// before the message loop starts. It is 0 when the text has no UNB segment.
        /// </summary>
        private long _interchangeId;

        public string test1 {  get; private set; }

        public D95BParser()
        {
            _connectionString = System.Configuration.ConfigurationManager.AppSettings["connString"];
        }

        // 主解析方法
        public ParseResult ParseAndSave(string download_file_id, string filePathOrContent, string fileName)
        {
            // Per-message failures are counted, logged and skipped, so one bad message does not
            // stop the rest. Anything thrown while reading the input or storing the interchange
            // ends the whole call with Status "Failed" and zero counts. A text with no UNH segment
            // yields no messages and still reports "Success".
            _download_file_id = download_file_id;
            ParseResult result = new ParseResult();

            try
            {
                string messageText = "";

                // 如果是文件路径，读取文件内容；如果是直接内容，直接使用
                if(filePathOrContent.Contains("\\files\\"))
                {
                    // Only inputs containing a \files\ directory segment are treated as paths; any
                    // other string, including a path elsewhere, is parsed as EDI text itself. A
                    // missing file throws here and ends in the "Failed" branch.
                    messageText = System.IO.File.ReadAllText(filePathOrContent, System.Text.Encoding.UTF8);
                }
                else
                {
                    messageText = filePathOrContent;
                }

                // 首先解析Interchange层
                long interchangeId = ParseInterchange(messageText, fileName);
                // Copied to the field because the segment, container and location inserts take it
                // from there.
                _interchangeId = interchangeId;

                // 分割消息并解析（EDI文件可能包含多个消息）
                List<string> messages = SplitMessages(messageText);

                foreach (string msg in messages)
                {
                    try
                    {
                        // Runs in its own transaction, so a failure rolls back only this message's
                        // rows; the interchange row and the file_content update are already
                        // committed and stay.
                        ParseSingleMessage(msg, fileName, interchangeId);
                        result.SuccessCount++;
                    }
                    catch (Exception ex)
                    {
                        result.ErrorCount++;
                        result.ErrorMessages.Add("报文解析失败: " + ex.Message);
                        // LogError opens a separate connection, after the failed message's
                        // transaction has already been rolled back.
                        LogError(fileName, ex.Message, msg,ex.StackTrace);
                    }
                }

                // "Partial" is reported even when every message failed, as long as the input was
                // read and the interchange stored.
                result.Status = result.ErrorCount > 0 ? "Partial" : "Success";
            }
            catch (Exception ex)
            {
                result.Status = "Failed";
                result.ErrorMessages.Add("文件处理失败: " + ex.Message);
            }

            return result;
        }

        // 分割多个报文
        private List<string> SplitMessages(string content)
        {
            List<string> messages = new List<string>();

            // 简单分割方式，实际项目中可能更复杂
            string pattern = @"UNH\+[^']+";
            // Each match marks where a message starts, and the slice runs to the next match or to
            // the end of the text. For "UNB+a'UNH+1+b'BGM+c'UNH+2+d'UNZ+e'" this yields
            // "UNH+1+b'BGM+c'" and "UNH+2+d'UNZ+e'". Text before the first UNH is dropped, and the
            // UNZ trailer stays in the last message, where ParseSegments skips it.
            MatchCollection matches = Regex.Matches(content, pattern);

            for (int i = 0; i < matches.Count; i++)
            {
                int start = matches[i].Index;
                int end = (i < matches.Count - 1) ? matches[i + 1].Index : content.Length;
                string message = content.Substring(start, end - start);
                messages.Add(message);
            }

            return messages;
        }

        // 解析单个报文
        private void ParseSingleMessage(string messageText, string fileName, long interchangeId)
        {
            // The header row is inserted first because its identity value becomes the MessageID of
            // every segment, container and location row written in the same transaction.
            using (SqlConnection conn = new SqlConnection(_connectionString))
            {
                conn.Open();
                SqlTransaction transaction = conn.BeginTransaction();

                try
                {
                    // 1. 解析并保存消息头
                    long messageId = ParseMessageHeader(messageText, interchangeId, conn, transaction);

                    // 2. 解析并保存所有段
                    ParseSegments(messageText, messageId, conn, transaction);

                    transaction.Commit();
                }
                catch
                {
                    // Rethrowing hands the error back to the loop in ParseAndSave, which counts
                    // and logs it.
                    transaction.Rollback();
                    throw;
                }
            }
        }

        // 解析Interchange层
        private long ParseInterchange(string messageText, string fileName)
        {
            
            // Runs outside any transaction, so the file_content update and the interchange insert
            // are committed independently of the message transactions that follow.
            using (SqlConnection conn = new SqlConnection(_connectionString))
            {
                conn.Open();

                try
                {
                    
                    // 解析UNB段 (Interchange Header)
                    Match unbMatch = Regex.Match(messageText, @"UNB\+([^']+)");
                    // With no UNB segment nothing is written here and 0 is returned; that 0 is
                    // then stored as InterchangeID on the message, segment, container and location
                    // rows.
                    if (!unbMatch.Success)
                    {
                        //不支持UNB为空的文件添加
                        return 0;
                    }

                    // Index 0 of the UNB data is skipped, and the next four elements fill sender,
                    // recipient, creation time and control reference; missing ones become empty
                    // strings. Composite parts are not split, so the creation time is stored as
                    // raw text including its ':' separator.
                    string[] unbElements = unbMatch.Groups[1].Value.Split('+');
                    string senderCode = unbElements.Length > 1 ? unbElements[1] : "";
                    string recipientCode = unbElements.Length > 2 ? unbElements[2] : "";
                    string createDateTime = unbElements.Length > 3 ? unbElements[3] : "";
                    string controlReference = unbElements.Length > 4 ? unbElements[4] : "";

                    //此处添加至数据库
                    string FileSql = "update ng_download_ftp_files set file_content=@FileContent where id=@DownloadFileId;";
                    // Stores the text being parsed, which after the path check is the file's
                    // contents rather than its path.
                    using (SqlCommand cmd = new SqlCommand(FileSql, conn))
                    {
                        cmd.Parameters.AddWithValue("@FileContent", messageText);
                        cmd.Parameters.AddWithValue("@DownloadFileId", _download_file_id);
                        cmd.ExecuteNonQuery();
                    }

                    // 保存Interchange记录
                    string interchangeSql = @"
                INSERT INTO ng_download_ftp_EDI_Interchange 
                (SenderCode, RecipientCode, CreateDateTime, ControlReference, FileName, download_file_id)
                VALUES 
                (@SenderCode, @RecipientCode, @CreateDateTime, @ControlReference, @FileName, @DownloadFileId);
                SELECT SCOPE_IDENTITY();";


                    // 使用using语句确保SqlCommand正确释放
                    using (SqlCommand cmd = new SqlCommand(interchangeSql, conn))
                    {
                        cmd.Parameters.AddWithValue("@SenderCode", senderCode);
                        cmd.Parameters.AddWithValue("@RecipientCode", recipientCode);
                        cmd.Parameters.AddWithValue("@ControlReference", controlReference);
                        cmd.Parameters.AddWithValue("@FileName", fileName);
                        cmd.Parameters.AddWithValue("@CreateDateTime", createDateTime);
                        cmd.Parameters.AddWithValue("@DownloadFileId", _download_file_id);

                        // SCOPE_IDENTITY returns the identity created by the INSERT in this same
                        // batch; ExecuteScalar returns it as a decimal, hence the conversion.
                        return Convert.ToInt64(cmd.ExecuteScalar());
                    }
                }
                catch
                {
                    throw;
                }

            }
        }

        // 解析消息头（UNH + BGM）
        private long ParseMessageHeader(string messageText, long interchangeId,
                                      SqlConnection conn, SqlTransaction trans)
        {
            // 解析UNH段 (Message Header)
            Match unhMatch = Regex.Match(messageText, @"UNH\+([^']+)");
            // Each regex below takes only the first matching segment in the message, and each
            // capture stops at the next apostrophe, so it holds one segment's data without its
            // tag.
            string messageRef = "";
            if (unhMatch.Success)
            {
                // The first element of the UNH data is kept as the message reference; the message
                // type element is not read, and the row is always written with 'COPARN'.
                string[] unhElements = unhMatch.Groups[1].Value.Split('+');
                messageRef = unhElements.Length > 0 ? unhElements[0] : "";
            }

            // 解析BGM段 (Beginning of Message)
            Match bgmMatch = Regex.Match(messageText, @"BGM\+([^']+)");
            string functionCode = "";
            string status = "";
            if (bgmMatch.Success)
            {
                // Element 0 goes to FunctionCode and element 2 to Status; element 1 is not used.
                string[] bgmElements = bgmMatch.Groups[1].Value.Split('+');
                if (bgmElements.Length > 0) functionCode = bgmElements[0];
                if (bgmElements.Length > 2) status = bgmElements[2];
            }

            // 解析RFF段 (Reference) - 多个RFF可能存在
            string bookingNote = "";
            string docType = "";
            // Only the first RFF whose qualifier is BN, BM or EP is used, and RFF segments with
            // other qualifiers are passed over. Its qualifier becomes docType and the text after
            // the colon becomes BookingNote, so "RFF+BN:ABC123" gives docType "BN" and BookingNote
            // "ABC123".
            Match rffMatch = Regex.Match(messageText, @"RFF\+(BN|BM|EP):([^']+)");
            if (rffMatch.Success)
            {
                bookingNote = rffMatch.Groups[2].Value;
                docType = rffMatch.Groups[1].Value;
            }

            // 解析TDT段 (Transport Information)
            string voyageNo = "";
            string vesselCode = "";
            string shipName = "";
            Match tdtMatch = Regex.Match(messageText, @"TDT\+([^']+)");
            if (tdtMatch.Success)
            {
                // For "TDT+20+V01+1+++++X1:a:b:NAME" the split gives index 1 "V01" as the voyage
                // and index 7 "X1:a:b:NAME". Parts 0 and 3 of index 7 give vessel code "X1" and
                // ship name "NAME".
                string[] tdtElements = tdtMatch.Groups[1].Value.Split('+');
                if (tdtElements.Length > 1) voyageNo = tdtElements[1];  // TDT02 - 航次
                if (tdtElements.Length > 7)
                {
                    string[] shipElements = tdtElements[7].Split(':');
                    if (shipElements.Length > 0) vesselCode = shipElements[0];     // 船舶代码
                    if (shipElements.Length > 3) shipName = shipElements[3]; // 船名
                }
            }

            // 解析NAD段 (Name and Address)
            string carrierCode = "";
            Match nadMatch = Regex.Match(messageText, @"NAD\+CA\+([^']+)");
            if (nadMatch.Success)
            {
                // Only the part before the first colon is kept, and only from an NAD whose party
                // qualifier is CA.
                string[] nadElements = nadMatch.Groups[1].Value.Split(':');
                if (nadElements.Length > 0) carrierCode = nadElements[0];
            }
            

            // 解析DTM段 (Date/Time)
            DateTime? etd = null;
            DateTime? eta = null;
            DateTime? expiryDate = null;

            MatchCollection dtmMatches = Regex.Matches(messageText, @"DTM\+([^']+)");
            // All DTM segments are examined. A later segment with the same qualifier overwrites an
            // earlier one, and qualifiers other than the three below are ignored.
            foreach (Match dtmMatch in dtmMatches)
            {
                // Only the qualifier and the value are read; any third colon-separated part is not
                // consulted.
                string[] dtmElements = dtmMatch.Groups[1].Value.Split(':');
                if (dtmElements.Length >= 2)
                {
                    string qualifier = dtmElements[0];
                    string dateStr = dtmElements[1];
                    string format = "";

                    // 处理不同长度的日期格式
                    if (dateStr.Length >= 14)
                    {
                        dateStr = dateStr.Substring(0, 14);
                        format = "yyyyMMddHHmmss";
                    }
                    else if (dateStr.Length >= 12)
                    {
                        dateStr = dateStr.Substring(0, 12);
                        format = "yyyyMMddHHmm";
                    }
                    else if (dateStr.Length >= 10)
                    {
                        dateStr = dateStr.Substring(0, 10);
                        format = "yyyyMMddHH";
                    }
                    else if (dateStr.Length >= 8)
                    {
                        dateStr = dateStr.Substring(0, 8);
                        format = "yyyyMMdd";
                    }

                    try
                    {
                        // 使用完整的ISO格式解析，确保包含年月日
                        DateTime parsedDate = DateTime.ParseExact(dateStr, format, System.Globalization.CultureInfo.InvariantCulture);

                        if (qualifier == "133") // ETD
                            etd = parsedDate;
                        else if (qualifier == "132") // ETA
                            eta = parsedDate;
                        else if (qualifier == "303") // Expiry Date
                            expiryDate = parsedDate;

                    }
                    catch
                    {
                        // 如果日期解析失败，继续处理其他日期
                    }
                }
            }

            // 解析LOC段 (Location)
            string loadPortCode = ExtractLocation(messageText, "9");    //package_loc
            // Each lookup returns the first part of the first LOC with that qualifier, or an empty
            // string when there is none.
            string dischPortCode = ExtractLocation(messageText, "11");  //box_loc
            string finalPortCode = ExtractLocation(messageText, "7");   //to_loc
            string deliveryCode = ExtractLocation(messageText, "8");    //from_loc

            // 解析FTX段 (Free Text) - 作为GoodsDescription
            string goodsDescription = "";
            // Everything after "FTX+AAA+++" up to the apostrophe is kept unsplit, including any
            // further ':' or '+' separators.
            Match ftxMatch = Regex.Match(messageText, @"FTX\+AAA\+\+\+([^']+)");
            if (ftxMatch.Success)
            {
                goodsDescription = ftxMatch.Groups[1].Value;
            }

            // 保存消息头记录
            string messageSql = @"
                INSERT INTO ng_download_ftp_EDI_Message 
                (download_file_id, InterchangeID, MessageType, MessageReference, FunctionCode, Status,docType, 
                 BookingNote, ShipName, VoyageNo, CarrierCode, VesselCode,
                 LoadPortCode, DischargePortCode, FinalPortCode, DeliveryPlaceCode,
                 ETD, ETA, ExpiryDate, GoodsDescription)
                VALUES 
                (@DownloadFileId, @InterchangeID, 'COPARN', @MessageReference, @FunctionCode, @Status,@docType,
                 @BookingNote, @ShipName, @VoyageNo, @CarrierCode, @VesselCode,
                 @LoadPortCode, @DischargePortCode, @FinalPortCode, @DeliveryPlaceCode,
                 @ETD, @ETA, @ExpiryDate, @GoodsDescription);
                SELECT SCOPE_IDENTITY();";

            using (SqlCommand cmd = new SqlCommand(messageSql, conn, trans))
            {
                cmd.Parameters.AddWithValue("@DownloadFileId", _download_file_id);
                cmd.Parameters.AddWithValue("@InterchangeID", interchangeId);
                // Every string above starts as "" and is only replaced by split results, so
                // missing fields are stored as empty strings; only the three dates can become
                // NULL.
                cmd.Parameters.AddWithValue("@MessageReference", messageRef ?? (object)DBNull.Value);
                cmd.Parameters.AddWithValue("@FunctionCode", functionCode ?? (object)DBNull.Value);
                cmd.Parameters.AddWithValue("@Status", status ?? (object)DBNull.Value);
                cmd.Parameters.AddWithValue("@docType", docType ?? (object)DBNull.Value);
                cmd.Parameters.AddWithValue("@BookingNote", bookingNote ?? (object)DBNull.Value);
                cmd.Parameters.AddWithValue("@ShipName", shipName ?? (object)DBNull.Value);
                cmd.Parameters.AddWithValue("@VoyageNo", voyageNo ?? (object)DBNull.Value);
                cmd.Parameters.AddWithValue("@CarrierCode", carrierCode ?? (object)DBNull.Value);
                cmd.Parameters.AddWithValue("@VesselCode", vesselCode ?? (object)DBNull.Value);
                cmd.Parameters.AddWithValue("@LoadPortCode", loadPortCode ?? (object)DBNull.Value);
                cmd.Parameters.AddWithValue("@DischargePortCode", dischPortCode ?? (object)DBNull.Value);
                cmd.Parameters.AddWithValue("@FinalPortCode", finalPortCode ?? (object)DBNull.Value);
                cmd.Parameters.AddWithValue("@DeliveryPlaceCode", deliveryCode ?? (object)DBNull.Value);
                cmd.Parameters.AddWithValue("@GoodsDescription", goodsDescription ?? (object)DBNull.Value);
                cmd.Parameters.AddWithValue("@ETD", etd ?? (object)DBNull.Value);
                cmd.Parameters.AddWithValue("@ETA", eta ?? (object)DBNull.Value);
                cmd.Parameters.AddWithValue("@ExpiryDate", expiryDate ?? (object)DBNull.Value);
                return Convert.ToInt64(cmd.ExecuteScalar());
            }
        }

        // 提取地点代码的辅助方法
        private string ExtractLocation(string messageText, string qualifier)
        {
            // The qualifier is inserted into the pattern as written, which suits the digit strings
            // ParseMessageHeader passes. The '+' after it keeps "9" from matching "91", and
            // "LOC+9+AB:1" yields "AB".
            Match match = Regex.Match(messageText, @"LOC\+" + qualifier + @"\+([^']+)");
            if (match.Success)
            {
                string[] elements = match.Groups[1].Value.Split(':');
                return elements.Length > 0 ? elements[0] : "";
            }
            return "";
        }

        // 解析各个段
        private void ParseSegments(string messageText, long messageId, SqlConnection conn, SqlTransaction trans)
        {
            // 简单的段解析，实际项目中可以使用更复杂的解析器
            string[] lines = messageText.Split(new char[] { '\'', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            // Counts only the segments that get stored, so the first segment after UNH is 1 and
            // skipped envelope segments leave no gaps.
            int segmentOrder = 0;

            // The split on apostrophes and line breaks makes each segment one entry, whether or
            // not the file puts segments on separate lines.
            foreach (string line in lines)
            {
                if (string.IsNullOrWhiteSpace(line)) continue;

                string trimmedLine = line.Trim();
                // UNB, UNZ, UNH and UNT are matched by prefix after trimming and get no segment
                // rows; their data is held in the interchange and message rows.
                if (trimmedLine.StartsWith("UNB") || trimmedLine.StartsWith("UNZ") ||
                    trimmedLine.StartsWith("UNH") || trimmedLine.StartsWith("UNT"))
                    continue; // 跳过头部和尾部段


                segmentOrder++;
                // Empty elements are kept, so "FTX+AAA+++text" gives Element1 "AAA", Element2 and
                // Element3 "" and Element4 "text". Colon-separated parts remain inside one
                // element.
                string[] elements = trimmedLine.Split('+');
                if (elements.Length == 0) continue;

                string segmentCode = elements[0];
                string fullText = trimmedLine;

                // 保存段记录
                string segmentSql = @"
                    INSERT INTO ng_download_ftp_EDI_Segment 
                    (download_file_id, InterchangeID, MessageID, SegmentCode, Element1, Element2, Element3, Element4, Element5, Element6, Element7, Element8, Element9, Element10, FullText, SegmentOrder)
                    VALUES 
                    (@download_file_id, @InterchangeID, @MessageID, @SegmentCode, @Element1, @Element2, @Element3, @Element4, @Element5, @Element6, @Element7, @Element8, @Element9, @Element10, @FullText, @SegmentOrder)";

                using (SqlCommand cmd = new SqlCommand(segmentSql, conn, trans))
                {
                    cmd.Parameters.AddWithValue("@download_file_id", _download_file_id);
                    cmd.Parameters.AddWithValue("@InterchangeID", _interchangeId);
                    cmd.Parameters.AddWithValue("@MessageID", messageId);
                    cmd.Parameters.AddWithValue("@SegmentCode", segmentCode);
                    cmd.Parameters.AddWithValue("@FullText", fullText);
                    cmd.Parameters.AddWithValue("@SegmentOrder", segmentOrder);

                    // 添加元素参数（前10个元素）
                    for (int i = 1; i <= 10; i++)
                    {
                        // Elements beyond the tenth get no column of their own and survive only in
                        // FullText. Absent elements become NULL, and stored ones are cut to 200
                        // characters.
                        string paramName = "@Element" + i;
                        if (elements.Length > i)
                        {
                            string value = elements[i];
                            if (value.Length > 200)
                            {
                                value = value.Substring(0, 200);
                            }
                            cmd.Parameters.AddWithValue(paramName, value);
                        }
                        else
                        {
                            cmd.Parameters.AddWithValue(paramName, DBNull.Value);
                        }
                    }

                    cmd.ExecuteNonQuery();
                }

               
                // EQD and LOC segments also get a typed row besides the generic segment row, in
                // the same transaction and under the same MessageID.
                if (segmentCode == "EQD")
                {
                    ParseContainerInfo(elements, messageId, conn, trans);
                }

                // 如果是LOC段，解析位置信息
                if (segmentCode == "LOC")
                {
                    ParseLocationInfo(elements, messageId, conn, trans);
                }
            }

        }

        // 解析集装箱信息
        private void ParseContainerInfo(string[] eqdElements, long messageId, SqlConnection conn, SqlTransaction trans)
        {
            // Needs the tag plus at least three elements; shorter EQD segments produce no
            // container row.
            if (eqdElements.Length < 4) return;
            // Index 3 is stored whole as ContainerFullInfo and, when it contains a colon, is also
            // split into ContainerType and SizeType. For "EQD+CN+A1+22G1:102:5+2+5" that gives
            // "22G1:102:5", "22G1" and "102", MovementType "5" from index 5, and an empty Status
            // because there is no index 6.
            string eDI_container_no = eqdElements[3];

            // 解析EQD段中的容器信息
            string containerType = "";
            string sizeType = "";
            string status = "";
            string movementType = "";
            // Quantity is never changed from "1", so each EQD segment is recorded as one
            // container.
            string quantity = "1";

            // 解析第三个元素（容器类型和尺寸）
            if (eqdElements.Length > 3 && eqdElements[3].Contains(":"))
            {
                string[] sizeTypeElements = eqdElements[3].Split(':');
                if (sizeTypeElements.Length > 0) containerType = sizeTypeElements[0];
                if (sizeTypeElements.Length > 1) sizeType = sizeTypeElements[1];
            }


            // 获取移动类型信息
            if (eqdElements.Length > 5) movementType = eqdElements[5];

            // 获取箱态信息
            if (eqdElements.Length > 6) status = eqdElements[6];

            string containerSql = @"
                INSERT INTO ng_download_ftp_EDI_Container 
                (download_file_id, InterchangeID, MessageID,ContainerFullInfo, ContainerType, SizeType, Status, MovementType, Quantity)
                VALUES 
                (@download_file_id, @InterchangeID, @MessageID,@ContainerFullInfo, @ContainerType, @SizeType, @Status, @MovementType, @Quantity)";

            using (SqlCommand cmd = new SqlCommand(containerSql, conn, trans))
            {
                cmd.Parameters.AddWithValue("@download_file_id", _download_file_id);
                cmd.Parameters.AddWithValue("@InterchangeID", _interchangeId);
                cmd.Parameters.AddWithValue("@MessageID", messageId);
                cmd.Parameters.AddWithValue("@ContainerFullInfo", eDI_container_no);
                cmd.Parameters.AddWithValue("@ContainerType", containerType ?? (object)DBNull.Value);
                cmd.Parameters.AddWithValue("@SizeType", sizeType ?? (object)DBNull.Value);
                cmd.Parameters.AddWithValue("@Status", status ?? (object)DBNull.Value);
                cmd.Parameters.AddWithValue("@MovementType", movementType ?? (object)DBNull.Value);
                cmd.Parameters.AddWithValue("@Quantity", quantity ?? (object)DBNull.Value);

                cmd.ExecuteNonQuery();
            }
        }

        // 解析地点信息
        private void ParseLocationInfo(string[] locElements, long messageId, SqlConnection conn, SqlTransaction trans)
        {
            // A bare "LOC" without a qualifier is skipped. For "LOC+9+AB123:139:6" the row gets
            // qualifier "9", code "AB123" and code type "139"; later parts are dropped.
            if (locElements.Length < 2) return;

            string locationQualifier = locElements[1];
            string locationCode = "";
            string codeType = "";

            if (locElements.Length > 2)
            {
                string[] locParts = locElements[2].Split(':');
                if (locParts.Length > 0) locationCode = locParts[0];
                if (locParts.Length > 1) codeType = locParts[1];
            }


            string locationSql = @"
                INSERT INTO ng_download_ftp_EDI_Location 
                (download_file_id, InterchangeID, MessageID, LocationQualifier, LocationCode, CodeType)
                VALUES 
                (@download_file_id, @InterchangeID,@MessageID, @LocationQualifier, @LocationCode, @CodeType)";

            using (SqlCommand cmd = new SqlCommand(locationSql, conn, trans))
            {
                cmd.Parameters.AddWithValue("@download_file_id", _download_file_id);
                cmd.Parameters.AddWithValue("@InterchangeID", _interchangeId);
                cmd.Parameters.AddWithValue("@MessageID", messageId);
                cmd.Parameters.AddWithValue("@LocationQualifier", locationQualifier ?? (object)DBNull.Value);
                cmd.Parameters.AddWithValue("@LocationCode", locationCode ?? (object)DBNull.Value);
                cmd.Parameters.AddWithValue("@CodeType", codeType ?? (object)DBNull.Value);

                cmd.ExecuteNonQuery();
            }
        }

        // 记录解析错误
        private void LogError(string fileName, string errorMessage, string messageContent,string ErrorDetail)
        {
            // Failures while logging are swallowed, so a logging problem cannot replace the parse
            // error being reported or stop the loop in ParseAndSave.
            try
            {
                using (SqlConnection conn = new SqlConnection(_connectionString))
                {
                    conn.Open();

                    string logSql = @"
                        INSERT INTO ng_download_ftp_EDI_ParseLog 
                        (FileName, ErrorMessage, ParseDate, Status,ErrorDetail)
                        VALUES 
                        (@FileName, @ErrorMessage, GETDATE(), 'Error',@ErrorDetail)";

                    using (SqlCommand cmd = new SqlCommand(logSql, conn))
                    {
                        cmd.Parameters.AddWithValue("@FileName", fileName);
                        // ErrorMessage is cut to at most 250 characters, while the stack trace in
                        // ErrorDetail is stored whole. ParseDate comes from the database server
                        // clock through GETDATE.
                        cmd.Parameters.AddWithValue("@ErrorMessage", errorMessage.Substring(0, Math.Min(errorMessage.Length, 250)));
                        cmd.Parameters.AddWithValue("@ErrorDetail", ErrorDetail);

                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch
            {
                // 忽略日志记录错误
            }
        }

    }

    /// <summary>
    /// Carries the outcome of one ParseAndSave call: Status is "Success", "Partial" or "Failed".
    /// Unless the call failed before the loop, SuccessCount plus ErrorCount equals the number of
    /// messages found.
    /// </summary>
    public class ParseResult
    {
        public string Status { get; set; }
        public int SuccessCount { get; set; }
        public int ErrorCount { get; set; }
        public string testrs1 {  get; set; }
        public List<string> ErrorMessages { get; set; }

        public ParseResult()
        {
            // Created here so ParseAndSave can add messages without a null check.
            ErrorMessages = new List<string>();
        }
    }
}
