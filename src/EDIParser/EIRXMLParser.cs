/*
 * Loads an EIR XML document from a disk path or from raw text, writes its serialized form back to
 * the ng_download_ftp_files row, then stores one header row and one detail row per edieirs element
 * in SQL Server. ParseAndSave drives the flow. It puts the download file id in a field that
 * ParseHeader and ParseEIRDetail read, so those two may only run after it is set. The header
 * insert must come first because its identity value becomes each detail row's HeaderID. Every
 * database step opens its own connection, so each statement commits on its own and a later failure
 * leaves earlier rows in place. A parse-log row is written at the end whether the run succeeded or
 * failed.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Xml.Linq;
using System.Configuration;

namespace EDIParser
{
    /// <summary>
    /// EIR XML文件解析器
    /// </summary>
    public class EIRXMLParser
    {
        /// <summary>
        /// Connection string for every method; each database step opens and disposes its own
        /// connection with it rather than sharing one.
        /// </summary>
        private string _connectionString;
        /// <summary>
        /// Set at the start of each ParseAndSave call and read by the insert methods, so calls on
        /// one instance must not overlap, or one call's rows could carry another call's id.
        /// </summary>
        private string _download_file_id;

        public EIRXMLParser( )
        {
            // Read once here; a missing connString key leaves it null, and each later Open then
            // fails, which ParseAndSave turns into a Failed result.
            _connectionString = ConfigurationManager.AppSettings[ "connString" ];
        }

        /// <summary>
        /// 解析XML并保存到数据库（只保留 Header + Detail），支持直接从文件路径或内容解析
        /// </summary>
        public ParseResult ParseAndSave( string download_file_id, string filePathOrContent, string fileName )
        {
            // Must be set before ParseHeader and ParseEIRDetail run, since both insert this field
            // rather than taking the id as a parameter.
            _download_file_id = download_file_id;
            var result = new ParseResult();

            XDocument xmlDoc = null; // 用于存储解析后的XML文档，在不同操作中提升可见性
            // Any exception not caught per record lands in the outer catch and yields Failed: bad
            // XML, a missing file, a null input, a missing Header or Body, or a database error on
            // the update or header insert. A string containing a \files\ segment is loaded from
            // disk; anything else is parsed as markup, so a path without that segment fails to
            // parse.
            try
            {
                // 支持直接从文件路径或内容加载
                if (filePathOrContent.Contains("\\files\\")) 
                {
                    // 判断是文件路径：直接加载文件
                    xmlDoc = XDocument.Load(filePathOrContent);
                }else
                {
                    // 否则视为内容：直接解析
                    xmlDoc = XDocument.Parse(filePathOrContent);
                }

                // 1. 更新主表文件内容为 XDocument 的字符串形式
                using ( var conn = new SqlConnection( _connectionString ) )
                {
                    conn.Open( );
                    // Overwrites file_content of the download row with the re-serialized XML, so a
                    // path input is replaced by the document's text; this commits before any
                    // header or detail insert and stays even if later steps fail.
                    string updateSql = @"update ng_download_ftp_files set file_content=@FileContent where id=@DownloadFileId;";
                    using ( var updateCmd = new SqlCommand( updateSql, conn ) )
                    {
                        updateCmd.Parameters.AddWithValue( "@FileContent", xmlDoc.ToString( ) );  // XDocument 转字符串
                        updateCmd.Parameters.AddWithValue( "@DownloadFileId", download_file_id );
                        updateCmd.ExecuteNonQuery( );
                    }
                }

                // 2. 解析Header
                XElement header = xmlDoc.Root.Element( "Header" );
                // If Header is missing, GetElementValue receives null and throws, so the run fails
                // with no header row written. The returned identity links every detail row.
                long headerId = ParseHeader( header, fileName );

                // 3. 解析Body中的Detail记录
                XElement body = xmlDoc.Root.Element( "Body" );
                // A missing Body throws here, after the header row has already been inserted, so
                // the run is logged as Failed while that header row remains.
                XElement eirList = body.Element( "eirList" );

                // These stay zero when eirList is absent, so such a file is reported as Success
                // with no detail rows inserted.
                int totalMessages = 0;
                int successCount = 0;
                int errorCount = 0;

                if ( eirList != null )
                {
                    var edieirsList = eirList.Elements( "edieirs" );
                    // Count() walks the elements once for the total and the foreach walks them
                    // again; both see the same sequence because the document is not modified in
                    // between.
                    totalMessages = edieirsList.Count( );

                    foreach ( var edieirs in edieirsList )
                    {
                        // Each record has its own try, so one bad record is counted and reported
                        // without stopping the rest; rows already inserted for other records are
                        // kept.
                        try
                        {
                            ParseEIRDetail( edieirs, headerId );
                            successCount++;
                        }
                        catch ( Exception ex )
                        {
                            errorCount++;
                            result.ErrorMessages.Add( $"记录解析失败: {ex.Message}" );
                        }
                    }
                }

                // 4. 记录日志
                LogParseResult(
                    fileName: fileName,
                    TotalMessages: totalMessages,
                    successCount: successCount,
                    errorCount: errorCount,
                    errorMessage: "",
                    errorDetail: ""
                );

                result.SuccessCount = successCount;
                result.ErrorCount = errorCount;
                // Partial whenever at least one record failed, even if all did; for example 5
                // records with 2 failures give SuccessCount 3, ErrorCount 2, Status Partial, and 5
                // failures out of 5 also give Partial.
                result.Status = errorCount > 0 ? "Partial" : "Success";
            }
            catch ( Exception ex )
            {
                // SuccessCount and ErrorCount are not assigned on this path; the log row records
                // errorCount 1 no matter how many details were inserted before the failure.
                result.Status = "Failed";
                result.ErrorMessages.Add( $"XML解析失败: {ex.Message}" );
                LogParseResult(
                    fileName: fileName,
                    TotalMessages: 0,
                    successCount: 0,
                    errorCount: 1,
                    errorMessage: ex.Message,
                    errorDetail: ex.StackTrace
                );
            }

            return result;
        }

        /// <summary>
        /// Inserts one header row and returns its identity. SCOPE_IDENTITY in the same batch
        /// returns the id generated by this INSERT as a decimal, hence Convert.ToInt64. Missing
        /// header children are stored as empty strings, not NULL.
        /// </summary>
        private long ParseHeader( XElement header, string fileName )
        {
            using ( var conn = new SqlConnection( _connectionString ) )
            {
                conn.Open( );

                string sql = @"
                    INSERT INTO ng_download_ftp_EDI_EIR_Header 
                    (download_file_id, MsgType, SenderID, ReceiverID, ReceiverType, BatchID, OfficeID, FileName, ParseDate)
                    VALUES 
                    (@download_file_id, @MsgType, @SenderID, @ReceiverID, @ReceiverType, @BatchID, @OfficeID, @FileName, GETDATE());
                    SELECT SCOPE_IDENTITY();";

                using ( var cmd = new SqlCommand( sql, conn ) )
                {
                    cmd.Parameters.AddWithValue( "@download_file_id", _download_file_id );
                    cmd.Parameters.AddWithValue( "@MsgType", GetElementValue( header, "MSG_TYPE" ) );
                    cmd.Parameters.AddWithValue( "@SenderID", GetElementValue( header, "SENDER_ID" ) );
                    cmd.Parameters.AddWithValue( "@ReceiverID", GetElementValue( header, "RECEIVER_ID" ) );
                    cmd.Parameters.AddWithValue( "@ReceiverType", GetElementValue( header, "RECEIVER_TYPE" ) );
                    cmd.Parameters.AddWithValue( "@BatchID", GetElementValue( header, "BATCH_ID" ) );
                    cmd.Parameters.AddWithValue( "@OfficeID", GetElementValue( header, "OFFICE_ID" ) );
                    cmd.Parameters.AddWithValue( "@FileName", fileName );

                    return Convert.ToInt64( cmd.ExecuteScalar( ) );
                }
            }
        }

        /// <summary>
        /// Inserts one detail row per edieirs element on its own connection. Text columns get empty
        /// strings for missing elements. The date and decimal columns get DBNull when the text is
        /// empty or fails to parse, and IsSoc falls back to false.
        /// </summary>
        private void ParseEIRDetail( XElement edieirs, long headerId )
        {
            using ( var conn = new SqlConnection( _connectionString ) )
            {
                conn.Open( );

                string sql = @"
                    INSERT INTO ng_download_ftp_EDI_EIR_Detail 
                    (download_file_id, HeaderID, EirUuid, EirNO, Region, Office, Facility, Service, Voyage, Vessel, Direction,
                     CntrNo, CheckDigit, SizeType, DocType, DocRef, Status, Carrier, ResPartyType, ResPartyCode,
                     ResPartyName, Creator, CreatDt, SealNo, IsSoc, CargoNature, Temperature, TemperatureUnit,
                     Operator, GateInPurpose, GateOutPurpose, PickUpFacility, ReturnFacility, Por, Pol, Fnd, Pod,
                     CommodityDesc, TransferType, CutOff, Notes, Weight, RequestId, SenderCde, EdiMsgType, EdiType,
                     EdiActionType, AgentCde, VslNme, HkRoute, CreatedDate)
                    VALUES 
                    (@download_file_id, @HeaderID, @EirUuid, @EirNO, @Region, @Office, @Facility, @Service, @Voyage, @Vessel, @Direction,
                     @CntrNo, @CheckDigit, @SizeType, @DocType, @DocRef, @Status, @Carrier, @ResPartyType, @ResPartyCode,
                     @ResPartyName, @Creator, @CreatDt, @SealNo, @IsSoc, @CargoNature, @Temperature, @TemperatureUnit,
                     @Operator, @GateInPurpose, @GateOutPurpose, @PickUpFacility, @ReturnFacility, @Por, @Pol, @Fnd, @Pod,
                     @CommodityDesc, @TransferType, @CutOff, @Notes, @Weight, @RequestId, @SenderCde, @EdiMsgType, @EdiType,
                     @EdiActionType, @AgentCde, @VslNme, @HkRoute, GETDATE());";

                using ( var cmd = new SqlCommand( sql, conn ) )
                {
                    // 参数赋值
                    cmd.Parameters.AddWithValue( "@download_file_id", _download_file_id );
                    // Links the row to the header inserted by ParseHeader for the same file.
                    cmd.Parameters.AddWithValue( "@HeaderID", headerId );
                    cmd.Parameters.AddWithValue( "@EirUuid", GetElementValue( edieirs, "eirUuid" ) );
                    cmd.Parameters.AddWithValue( "@EirNO", GetElementValue( edieirs, "eirNO" ) );
                    cmd.Parameters.AddWithValue( "@Region", GetElementValue( edieirs, "region" ) );
                    cmd.Parameters.AddWithValue( "@Office", GetElementValue( edieirs, "office" ) );
                    cmd.Parameters.AddWithValue( "@Facility", GetElementValue( edieirs, "facility" ) );
                    cmd.Parameters.AddWithValue( "@Service", GetElementValue( edieirs, "service" ) );
                    cmd.Parameters.AddWithValue( "@Voyage", GetElementValue( edieirs, "voyage" ) );
                    cmd.Parameters.AddWithValue( "@Vessel", GetElementValue( edieirs, "vessel" ) );
                    cmd.Parameters.AddWithValue( "@Direction", GetElementValue( edieirs, "direction" ) );
                    cmd.Parameters.AddWithValue( "@CntrNo", GetElementValue( edieirs, "cntrNo" ) );
                    cmd.Parameters.AddWithValue( "@CheckDigit", GetElementValue( edieirs, "checkDigit" ) );
                    cmd.Parameters.AddWithValue( "@SizeType", GetElementValue( edieirs, "sizeType" ) );
                    cmd.Parameters.AddWithValue( "@DocType", GetElementValue( edieirs, "docType" ) );
                    cmd.Parameters.AddWithValue( "@DocRef", GetElementValue( edieirs, "docRef" ) );

                    // 单据状态
                    cmd.Parameters.AddWithValue( "@Status", GetElementValue( edieirs, "status" ) );
                    cmd.Parameters.AddWithValue( "@Carrier", GetElementValue( edieirs, "carrier" ) );
                    cmd.Parameters.AddWithValue( "@ResPartyType", GetElementValue( edieirs, "resPartyType" ) );
                    cmd.Parameters.AddWithValue( "@ResPartyCode", GetElementValue( edieirs, "resPartyCode" ) );
                    cmd.Parameters.AddWithValue( "@ResPartyName", GetElementValue( edieirs, "resPartyName" ) );
                    cmd.Parameters.AddWithValue( "@Creator", GetElementValue( edieirs, "creator" ) );

                    // 创建时间
                    DateTime creatDt = DateTime.Now;
                    bool isSoc = false;
                    decimal Temperature = 0;
                    string creatDtStr = GetElementValue( edieirs, "creatDt" );
                    DateTime? creatDt2 = null;
                    // TryParse uses the current culture, so the accepted date formats depend on
                    // the machine's settings; unparseable text becomes DBNull rather than an
                    // error.
                    if ( !string.IsNullOrEmpty( creatDtStr ) && DateTime.TryParse( creatDtStr, out creatDt ) )
                        creatDt2 = creatDt;
                    cmd.Parameters.AddWithValue( "@CreatDt", creatDt2 ?? ( object )DBNull.Value );
                    cmd.Parameters.AddWithValue( "@SealNo", GetElementValue( edieirs, "sealNo" ) );

                    // 是否SOC
                    string isSocStr = GetElementValue( edieirs, "isSoc" );
                    bool isSoc2 = false;
                    // bool.TryParse accepts only true or false in any letter case; values such as
                    // Y or 1 fail and are stored as false, as is a missing element.
                    if ( !string.IsNullOrEmpty( isSocStr ) && bool.TryParse( isSocStr, out isSoc ) )
                        isSoc2 = isSoc;
                    cmd.Parameters.AddWithValue( "@IsSoc", isSoc2 );
                    cmd.Parameters.AddWithValue( "@CargoNature", GetElementValue( edieirs, "cargoNature" ) );

                    // 温度
                    string tempStr = GetElementValue( edieirs, "temperature" );
                    decimal? temp2 = null;
                    // For example "-18.5" becomes -18.5, while "-18.5C" fails and stores DBNull;
                    // the decimal separator follows the current culture.
                    if ( !string.IsNullOrEmpty( tempStr ) && decimal.TryParse( tempStr, out Temperature ) )
                        temp2 = Temperature;
                    cmd.Parameters.AddWithValue( "@Temperature", temp2 ?? ( object )DBNull.Value );
                    cmd.Parameters.AddWithValue( "@TemperatureUnit", GetElementValue( edieirs, "temperatureUnit" ) );

                    cmd.Parameters.AddWithValue( "@Operator", GetElementValue( edieirs, "operator" ) );
                    cmd.Parameters.AddWithValue( "@GateInPurpose", GetElementValue( edieirs, "gateInPurpose" ) );
                    cmd.Parameters.AddWithValue( "@GateOutPurpose", GetElementValue( edieirs, "gateOutPurpose" ) );
                    cmd.Parameters.AddWithValue( "@PickUpFacility", GetElementValue( edieirs, "pickUpFacility" ) );
                    cmd.Parameters.AddWithValue( "@ReturnFacility", GetElementValue( edieirs, "returnFacility" ) );
                    cmd.Parameters.AddWithValue( "@Por", GetElementValue( edieirs, "por" ) );
                    cmd.Parameters.AddWithValue( "@Pol", GetElementValue( edieirs, "pol" ) );
                    cmd.Parameters.AddWithValue( "@Fnd", GetElementValue( edieirs, "fnd" ) );
                    cmd.Parameters.AddWithValue( "@Pod", GetElementValue( edieirs, "pod" ) );
                    cmd.Parameters.AddWithValue( "@CommodityDesc", GetElementValue( edieirs, "commodityDesc" ) );
                    cmd.Parameters.AddWithValue( "@TransferType", GetElementValue( edieirs, "transferType" ) );

                    // cutOff 日期
                    string cutOffStr = GetElementValue( edieirs, "cutOff" );
                    DateTime? cutOff2 = null;
                    // Reuses creatDt as the parse target; CreatDt was already bound from creatDt2,
                    // a separate nullable value copy, so overwriting creatDt here does not change
                    // it.
                    if ( !string.IsNullOrEmpty( cutOffStr ) && DateTime.TryParse( cutOffStr, out creatDt ) )
                        cutOff2 = creatDt;
                    cmd.Parameters.AddWithValue( "@CutOff", cutOff2 ?? ( object )DBNull.Value );

                    cmd.Parameters.AddWithValue( "@Notes", GetElementValue( edieirs, "notes" ) );

                    // 重量
                    string weightStr = GetElementValue( edieirs, "weight" );
                    decimal? weight2 = null;
                    // Reuses Temperature as the parse target; the temperature is already bound
                    // through temp2, so this does not alter it.
                    if ( !string.IsNullOrEmpty( weightStr ) && decimal.TryParse( weightStr, out Temperature ) )
                        weight2 = Temperature;
                    cmd.Parameters.AddWithValue( "@Weight", weight2 ?? ( object )DBNull.Value );

                    cmd.Parameters.AddWithValue( "@RequestId", GetElementValue( edieirs, "requestId" ) );
                    cmd.Parameters.AddWithValue( "@SenderCde", GetElementValue( edieirs, "senderCde" ) );
                    cmd.Parameters.AddWithValue( "@EdiMsgType", GetElementValue( edieirs, "ediMsgType" ) );
                    cmd.Parameters.AddWithValue( "@EdiType", GetElementValue( edieirs, "ediType" ) );
                    cmd.Parameters.AddWithValue( "@EdiActionType", GetElementValue( edieirs, "ediActionType" ) );
                    cmd.Parameters.AddWithValue( "@AgentCde", GetElementValue( edieirs, "agentCde" ) );
                    cmd.Parameters.AddWithValue( "@VslNme", GetElementValue( edieirs, "vslNme" ) );
                    // Looked up as HkRoute with a capital H, unlike the camel-case names above;
                    // XML names match case-sensitively, so an element named hkRoute would give an
                    // empty string.
                    cmd.Parameters.AddWithValue( "@HkRoute", GetElementValue( edieirs, "HkRoute" ) );

                    cmd.ExecuteNonQuery( );

                }
            }
        }

        /// <summary>
        /// Returns the trimmed text of the named direct child, or an empty string when the child is
        /// missing or empty; whitespace-only text also ends up empty after Trim. Value joins all
        /// descendant text, so nested elements yield their text run together. A null parent throws,
        /// which is how a missing Header fails the run.
        /// </summary>
        private string GetElementValue( XElement parent, string elementName )
        {
            var element = parent.Element( elementName );
            return element != null && !string.IsNullOrEmpty( element.Value )
                ? element.Value.Trim( )
                : "";
        }

        /// <summary>
        /// Writes one row to the parse log; download_file_id is not among its columns, so log rows
        /// are tied to files only by fileName. Any failure here, including a null errorMessage, is
        /// swallowed, so logging never changes the result ParseAndSave returns.
        /// </summary>
        private void LogParseResult( string fileName, int TotalMessages, int successCount, int errorCount, string errorMessage, string errorDetail )
        {

            try
            {
                using ( var conn = new SqlConnection( _connectionString ) )
                {
                    conn.Open( );

                    string sql = @"
                        INSERT INTO ng_download_ftp_EDI_ParseLog 
                        (FileName, TotalMessages, SuccessCount, ErrorCount, ErrorMessage, ParseDate,ErrorDetail)
                        VALUES 
                        (@FileName, @TotalMessages, @SuccessCount, @ErrorCount, @ErrorMessage, GETDATE(),@ErrorDetail)";

                    using ( var cmd = new SqlCommand( sql, conn ) )
                    {
                        cmd.Parameters.AddWithValue( "@FileName", fileName );
                        cmd.Parameters.AddWithValue( "@TotalMessages", TotalMessages );
                        cmd.Parameters.AddWithValue( "@SuccessCount", successCount );
                        cmd.Parameters.AddWithValue( "@ErrorCount", errorCount );
                        // Keeps only the first 255 characters; a 300-character message is stored
                        // as characters 0 through 254.
                        cmd.Parameters.AddWithValue( "@ErrorMessage", errorMessage.Length > 255 ? errorMessage.Substring( 0, 255 ) : errorMessage );
                        cmd.Parameters.AddWithValue( "@ErrorDetail", errorDetail );
                        cmd.ExecuteNonQuery( );
                    }
                }
            }
            catch ( Exception )
            {
                // 忽略日志记录错误
            }
        }
    }

    /// <summary>
    /// 解析结果类
    /// </summary>
    public class XMLParseResult
    {
        public string Status { get; set; }
        public int SuccessCount { get; set; }
        public int ErrorCount { get; set; }
        public List<string> ErrorMessages { get; set; }

        /// <summary>
        /// Starts as Pending with an empty, non-null message list, so callers can Add messages
        /// straight away; the parser in this file writes Success, Partial or Failed to the
        /// same-named members of its own result type.
        /// </summary>
        public XMLParseResult( )
        {
            ErrorMessages = new List<string>( );
            Status = "Pending";
        }
    }
}
