
-- used by: (shared) login checks, chat, desk and most pages: users
CREATE TABLE userinf (
    id int IDENTITY(1,1) PRIMARY KEY,
    username nvarchar(50) NULL,
    name nvarchar(50) NULL,
    password nvarchar(100) NULL,
    inner_id nvarchar(50) NULL,
    menber_id nvarchar(50) NULL,
    userdept nvarchar(100) NULL,
    dept_inner_id nvarchar(50) NULL,
    dept_all_code nvarchar(100) NULL,
    position_inner_id nvarchar(50) NULL,
    position_all_code nvarchar(100) NULL,
    assist_position_inner_id nvarchar(50) NULL,
    assist_position_all_code nvarchar(100) NULL,
    operating_center_inner_id nvarchar(50) NULL,
    post_name nvarchar(100) NULL,
    class_name nvarchar(100) NULL,
    userlevel int NULL DEFAULT 0,
    pri int NULL DEFAULT 0,
    label int NULL DEFAULT 0,
    forbid nvarchar(10) NULL DEFAULT 'no',
    temp_code nvarchar(100) NULL,
    hardware_code nvarchar(200) NULL,
    new_msg int NULL DEFAULT 0,
    pc_new_msg int NULL DEFAULT 0,
    app_new_msg int NULL DEFAULT 0,
    online_time datetime NULL,
    pc_online_time datetime NULL,
    app_online_time datetime NULL,
    joindate datetime NULL,
    user_status nvarchar(50) NULL,
    hide_login nvarchar(10) NULL DEFAULT 'n',
    user_pic nvarchar(200) NULL,
    pc_login_ip nvarchar(50) NULL,
    pc_user_ip nvarchar(50) NULL,
    fixed_ip_flag int NULL DEFAULT 0,
    limit_app_login int NULL DEFAULT 0,
    check_regular int NULL DEFAULT 0,
    kaoqin_sort nvarchar(50) NULL,
    timecard_no nvarchar(50) NULL,
    user_order_serial nvarchar(200) NULL,
    companytel nvarchar(50) NULL,
    sub_companytel nvarchar(50) NULL,
    handset nvarchar(50) NULL,
    sub_handset nvarchar(50) NULL,
    email nvarchar(100) NULL
);
-- the first administrator
INSERT INTO userinf (username, name, password, inner_id, userdept, dept_inner_id, position_inner_id, post_name, userlevel, forbid, user_status)
    VALUES (N'admin', N'系统管理员', N'admin', N'1', N'网管', N'1', N'1', N'管理员', 9, N'no', N'');

-- used by: (shared) pages reading users with their department and position codes
CREATE VIEW userinf_view AS SELECT * FROM userinf;

-- used by: (shared) chat messages, internal mail notices (Send_in_mail), desk message lists
CREATE TABLE msg (
    Id int IDENTITY(1,1) PRIMARY KEY,
    Send nvarchar(50) NULL,
    Receive nvarchar(50) NULL,
    Content ntext NULL,
    DateAndTime datetime NULL DEFAULT getdate(),
    ReadFlag int NULL DEFAULT 0,
    PCReadFlag int NULL DEFAULT 0,
    APPReadFlag int NULL DEFAULT 0,
    Sender_Flag int NULL DEFAULT 0,
    Receiver_Flag int NULL DEFAULT 0,
    meeting_id nvarchar(50) NULL DEFAULT 'both',
    meeting_name nvarchar(200) NULL,
    meeting_PC_reader ntext NULL DEFAULT ',',
    meeting_WEB_reader ntext NULL DEFAULT ',',
    meeting_APP_reader ntext NULL DEFAULT ',',
    unique_code nvarchar(100) NULL
);

-- used by: (shared) group chats (network meetings): one row per member
CREATE TABLE multi_meeting (
    id int IDENTITY(1,1) PRIMARY KEY,
    meeting_id nvarchar(50) NULL,
    meeting_subject nvarchar(200) NULL,
    description nvarchar(1000) NULL,
    username nvarchar(50) NULL,
    name nvarchar(50) NULL,
    userdept nvarchar(100) NULL,
    user_flag int NULL DEFAULT 0,
    enter_flag int NULL DEFAULT 0,
    over_flag int NULL DEFAULT 0,
    read_flag int NULL DEFAULT 0,
    PCReadFlag int NULL DEFAULT 0,
    APPReadFlag int NULL DEFAULT 0,
    apply_flag int NULL DEFAULT 0,
    add_user_flag int NULL DEFAULT 0,
    subject_flag int NULL DEFAULT 0,
    brower_time_flag nvarchar(50) NULL,
    start_time datetime NULL,
    join_time datetime NULL,
    online_time datetime NULL,
    last_read_time datetime NULL
);

-- used by: (shared) per-user and system settings by info_code (T/N/D/M values)
CREATE TABLE all_personal_value (
    id int IDENTITY(1,1) PRIMARY KEY,
    info_code nvarchar(50) NULL,
    username nvarchar(50) NULL,
    T_value ntext NULL,
    N_value bigint NULL DEFAULT 0,
    D_value datetime NULL,
    M_value ntext NULL,
    info_msg0 nvarchar(500) NULL,
    info_msg1 nvarchar(500) NULL,
    info_msg5 nvarchar(500) NULL,
    info_msg2 nvarchar(500) NULL,
    info_msg3 nvarchar(500) NULL,
    info_msg4 nvarchar(500) NULL,
    info_msg6 nvarchar(500) NULL,
    info_msg7 nvarchar(500) NULL,
    info_msg8 nvarchar(500) NULL,
    info_msg9 nvarchar(500) NULL,
    inputor nvarchar(50) NULL,
    agentid nvarchar(50) NULL,
    input_time datetime NULL DEFAULT getdate()
);

-- used by: (shared) app-side per-user settings by info_code
CREATE TABLE app_personal_value (
    id int IDENTITY(1,1) PRIMARY KEY,
    info_code nvarchar(50) NULL,
    username nvarchar(50) NULL,
    T_value ntext NULL,
    N_value int NULL DEFAULT 0
);

-- used by: (shared) system settings by interid (AllAroundinfo)
CREATE TABLE all_around_information (
    id int IDENTITY(1,1) PRIMARY KEY,
    interid int NULL,
    info_content_0 ntext NULL,
    info_content_0_bak ntext NULL,
    info_content_1 ntext NULL,
    info_content_2 ntext NULL,
    info_content_1_bak ntext NULL,
    info_content_2_bak ntext NULL,
    info_content_3 ntext NULL,
    info_content_3_bak ntext NULL
);
-- 100292: IP white list (info_content_0, comma separated) and black list keep days (info_content_2_bak), read on every request by DbConn.checkBlack and SqlKey
INSERT INTO all_around_information (interid, info_content_0, info_content_2, info_content_2_bak) VALUES (100292, N'127.0.0.1', N'', N'15');
-- 100204: this site's host, for the links the chat history, push and WeChat pages build; 100234: the same, read from
-- the vendor database (oa_priverio, loaded from this file too) by weixin_redirect for its redirect_uri
INSERT INTO all_around_information (interid, info_content_0) VALUES (100204, N'127.0.0.1:8080');
INSERT INTO all_around_information (interid, info_content_0) VALUES (100234, N'127.0.0.1:8080');
-- 100024: the unit's name (info_content_0) and unique code (info_content_1), which the WeChat home needs to start
INSERT INTO all_around_information (interid, info_content_0, info_content_1) VALUES (100024, N'本单位', N'local');

-- used by: (shared) mobile app devices of a user (push client ids, app settings)
CREATE TABLE userinf_app (
    id int IDENTITY(1,1) PRIMARY KEY,
    username nvarchar(50) NULL,
    phone_sn nvarchar(200) NULL,
    app_status int NULL DEFAULT 0,
    app_apply_time datetime NULL,
    getui_clientid nvarchar(200) NULL,
    getui_cid_v2 nvarchar(200) NULL,
    getui_all_alert_flag int NULL DEFAULT 0,
    padding_top nvarchar(50) NULL,
    pic_state int NULL DEFAULT 0,
    down_pic_user nvarchar(50) NULL
);

-- used by: (shared) WeChat login binding (UserEfficacy.wx_GetUserEfficacy), WeChat pushes
CREATE TABLE userinf_weixin (
    id int IDENTITY(1,1) PRIMARY KEY,
    username nvarchar(50) NULL,
    openid nvarchar(200) NULL,
    platform nvarchar(50) NULL
);

-- used by: chat favourites (chat_favourite, add_username_2_favorites, delete_username_from_favorites, save_msg_favorite and the app chat pages)
CREATE TABLE Onlineuser_Favorites (
    id int IDENTITY(1,1) PRIMARY KEY,
    myname nvarchar(50) NULL,
    username nvarchar(50) NULL,
    add_time datetime NULL DEFAULT getdate()
);

-- used by: (shared) departments
CREATE TABLE dept (
    id int IDENTITY(1,1) PRIMARY KEY,
    inner_id nvarchar(50) NULL,
    dept nvarchar(100) NULL,
    deptcode nvarchar(50) NULL,
    dept_all_code nvarchar(100) NULL,
    dept_level int NULL DEFAULT 0,
    dept_short_name nvarchar(100) NULL,
    dept_using int NULL DEFAULT 0,
    label int NULL DEFAULT 0
);

-- used by: (shared) positions
CREATE TABLE mis_position (
    id int IDENTITY(1,1) PRIMARY KEY,
    inner_id nvarchar(50) NULL,
    position_name nvarchar(100) NULL,
    position_all_code nvarchar(100) NULL,
    position_level int NULL DEFAULT 0,
    dept_all_code nvarchar(100) NULL,
    pri int NULL DEFAULT 0,
    userlevel int NULL DEFAULT 0,
    usering int NULL DEFAULT 0,
    day_report_module nvarchar(100) NULL
);

-- used by: (shared) rights given to users / positions
CREATE TABLE popedom_user (
    id int IDENTITY(1,1) PRIMARY KEY,
    Y_InterID nvarchar(50) NULL,
    username nvarchar(50) NULL,
    position_inner_id nvarchar(50) NULL,
    popedom int NULL DEFAULT 0
);

-- used by: (shared) right and menu definitions
CREATE TABLE popedom_table (
    id int IDENTITY(1,1) PRIMARY KEY,
    Y_InterID nvarchar(50) NULL,
    S_InterID nvarchar(50) NULL,
    Y_ShortInterID nvarchar(50) NULL,
    y_using int NULL DEFAULT 1,
    module_help_no nvarchar(50) NULL,
    page_help_no nvarchar(50) NULL
);

-- used by: (shared) login white list / app verify codes
CREATE TABLE mis_white_list (
    id int IDENTITY(1,1) PRIMARY KEY,
    ip nvarchar(50) NULL,
    ip_range nvarchar(100) NULL,
    ip_site nvarchar(100) NULL,
    ip_type int NULL DEFAULT 0,
    tmpvc nvarchar(100) NULL,
    inputor nvarchar(50) NULL,
    input_time datetime NULL DEFAULT getdate()
);

-- used by: (shared) action log: getprinterinfo, load_goods_time, add_excel_in
CREATE TABLE mis_action_log (
    id int IDENTITY(1,1) PRIMARY KEY,
    user_dept nvarchar(100) NULL,
    source_sort nvarchar(100) NULL,
    source_id nvarchar(100) NULL,
    identify_info1 nvarchar(200) NULL,
    inputor nvarchar(100) NULL,
    input_time datetime NULL DEFAULT getdate(),
    user_IP nvarchar(50) NULL,
    description ntext NULL,
    description_more ntext NULL
);

-- used by: cloudprinterreset, getprinterinfo, getprinttasklist (cloud-print client: printers of a PC)
CREATE TABLE cloud_printer_list (
    id int IDENTITY(1,1) PRIMARY KEY,
    computerSN nvarchar(50) NULL,
    PrinterName nvarchar(200) NULL,
    PrinterSite nvarchar(200) NULL,
    PrinterStat nvarchar(50) NULL,
    PrintTaskStatus int NULL DEFAULT 0,
    PrintTaskUpdateTime datetime NULL,
    update_flag int NULL DEFAULT 0,
    update_time datetime NULL,
    input_IP nvarchar(50) NULL,
    inputor nvarchar(50) NULL,
    input_time datetime NULL DEFAULT getdate()
);

-- used by: getprinttasklist (print tasks waiting for a cloud printer)
CREATE TABLE cloud_print_task_list (
    id int IDENTITY(1,1) PRIMARY KEY,
    printer_id int NULL,
    computerSN nvarchar(50) NULL,
    PrinterName nvarchar(200) NULL,
    print_sort nvarchar(100) NULL,
    inputor nvarchar(50) NULL,
    input_time datetime NULL DEFAULT getdate()
);

-- used by: del_app_history_list (file changes queued for the app, read once)
CREATE TABLE file_edit_log (
    id int IDENTITY(1,1) PRIMARY KEY,
    username nvarchar(50) NULL,
    file_sort nvarchar(100) NULL,
    file_sub_sort nvarchar(100) NULL,
    file_id nvarchar(100) NULL,
    action_type nvarchar(100) NULL,
    action_sub_type nvarchar(100) NULL,
    action_sub_type_2 nvarchar(100) NULL,
    file_info_0 nvarchar(500) NULL,
    file_info_1 nvarchar(500) NULL,
    file_info_2 nvarchar(500) NULL,
    file_info_3 nvarchar(500) NULL,
    file_info_4 nvarchar(500) NULL,
    file_info_5 nvarchar(500) NULL,
    file_info_6 nvarchar(500) NULL,
    file_info_7 nvarchar(500) NULL,
    file_info_8 nvarchar(500) NULL,
    file_info_9 nvarchar(500) NULL,
    input_time datetime NULL DEFAULT getdate()
);

-- used by: get_dept_list (user levels)
CREATE TABLE userlevel (
    id int IDENTITY(1,1) PRIMARY KEY,
    userlevel int NULL,
    pri int NULL DEFAULT 0
);

-- used by: get_real_ip (tenant sub-domains seen; Dbmdbconn, setting mdbString)
CREATE TABLE company_info (
    id int IDENTITY(1,1) PRIMARY KEY,
    login_ip nvarchar(100) NULL,
    login_time datetime NULL
);

-- used by: get_temp_code (one-time login codes of the PC client)
CREATE TABLE userinf_temp_code (
    id int IDENTITY(1,1) PRIMARY KEY,
    username nvarchar(50) NULL,
    temp_code nvarchar(100) NULL,
    input_time datetime NULL DEFAULT getdate()
);

-- used by: load_goods_time (WeChat pick-up booking: load time slots of a branch)
CREATE TABLE wxyy_load_goods_time (
    id int IDENTITY(1,1) PRIMARY KEY,
    operating_center_inner_id nvarchar(50) NULL,
    time_name nvarchar(100) NULL,
    max_car_number int NULL DEFAULT 1,
    time_sort int NULL DEFAULT 0,
    inputor nvarchar(50) NULL,
    inputor_name nvarchar(50) NULL,
    input_time datetime NULL,
    editor nvarchar(50) NULL,
    editor_name nvarchar(50) NULL,
    edit_time datetime NULL,
    time_state int NULL DEFAULT 0
);

-- used by: load_goods_time (reservations of a time slot)
CREATE TABLE wxyy_load_goods_time_reserve (
    id int IDENTITY(1,1) PRIMARY KEY,
    time_id int NULL,
    operating_center_inner_id nvarchar(50) NULL,
    reserve_client_code nvarchar(100) NULL,
    reserve_client_name nvarchar(200) NULL,
    reserve_open_id nvarchar(200) NULL,
    reserve_car_no nvarchar(50) NULL,
    inputor nvarchar(50) NULL,
    inputor_name nvarchar(50) NULL,
    input_time datetime NULL
);

-- used by: login_check_code (one-time WeChat login codes)
CREATE TABLE weixin_login_ajaxcheck (
    id int IDENTITY(1,1) PRIMARY KEY,
    pwd nvarchar(100) NULL,
    input_time datetime NULL DEFAULT getdate()
);

-- used by: login_check_user (employees of the WeChat Work login)
CREATE TABLE empinf (
    id int IDENTITY(1,1) PRIMARY KEY,
    am_id nvarchar(50) NULL,
    einf_ts nvarchar(50) NULL,
    pwd nvarchar(100) NULL,
    state nvarchar(50) NULL,
    status nvarchar(50) NULL,
    lastlogtime datetime NULL,
    loginDefend int NULL DEFAULT 0
);

-- used by: login_check_user (cached WeChat Work access_token)
CREATE TABLE hkqy_access_token (
    ID int IDENTITY(1,1) PRIMARY KEY,
    value nvarchar(500) NULL,
    savetime datetime NULL
);

-- used by: login_check_user (cached JS-SDK jsapi_ticket)
CREATE TABLE jsapi_ticket (
    ID int IDENTITY(1,1) PRIMARY KEY,
    ticket nvarchar(500) NULL,
    savetime datetime NULL
);

-- used by: login_check_user (signed JS-SDK sends)
CREATE TABLE sendlog (
    ID int IDENTITY(1,1) PRIMARY KEY,
    savetime datetime NULL DEFAULT getdate(),
    signInfo_signature nvarchar(200) NULL,
    msgno nvarchar(100) NULL,
    openid nvarchar(200) NULL
);

-- used by: login_check_user (SYM_Getcondition/SYM_Setcondition: named flags of an employee)
CREATE TABLE emp_condition (
    id int IDENTITY(1,1) PRIMARY KEY,
    am_id nvarchar(50) NULL,
    cond_name nvarchar(100) NULL,
    cond_value nvarchar(50) NULL,
    cond_flag nvarchar(50) NULL
);

-- used by: login_check_user (pwhistory: one row per password check)
CREATE TABLE emp_login_history (
    id int IDENTITY(1,1) PRIMARY KEY,
    am_id nvarchar(50) NULL,
    login_flag nvarchar(10) NULL,
    remark nvarchar(200) NULL,
    input_time datetime NULL
);

-- used by: login_check_user (hasVisitJurisdiction: rights denied to an employee)
CREATE TABLE emp_jurisdiction (
    id int IDENTITY(1,1) PRIMARY KEY,
    am_id nvarchar(50) NULL,
    jurisdiction nvarchar(100) NULL,
    forbid int NULL DEFAULT 0
);

-- used by: login_client, Quavovex_login_client (WeChat public-account openid bound to an OA user)
CREATE TABLE weixin_client (
    id int IDENTITY(1,1) PRIMARY KEY,
    openid nvarchar(200) NULL,
    status int NULL DEFAULT 0,
    username nvarchar(50) NULL,
    company_all_name nvarchar(200) NULL,
    oa_url nvarchar(200) NULL,
    oa_website nvarchar(200) NULL,
    input_time datetime NULL DEFAULT getdate()
);

-- used by: verify_code_service_ajax (priverio DB: 6-digit codes per openid)
CREATE TABLE weixin_verify_code_service (
    id int IDENTITY(1,1) PRIMARY KEY,
    openid nvarchar(200) NULL,
    verify_code nvarchar(20) NULL,
    input_time datetime NULL DEFAULT getdate()
);

-- used by: weixin_sms_receive, kaoqin_wx_aliyun_save (priverio DB: customer sites with a contract)
CREATE TABLE customer_go2url (
    id int IDENTITY(1,1) PRIMARY KEY,
    company_sn nvarchar(100) NULL,
    company_name nvarchar(200) NULL,
    go2url nvarchar(200) NULL,
    oa_website nvarchar(200) NULL,
    over_time datetime NULL
);

-- used by: weixin_sms_receive, weixin_sms_send (priverio DB: relayed WeChat messages)
CREATE TABLE weixin_sms_push_list (
    id int IDENTITY(1,1) PRIMARY KEY,
    company_sn nvarchar(100) NULL,
    push_openid nvarchar(200) NULL,
    push_content ntext NULL,
    input_ip nvarchar(50) NULL,
    input_time datetime NULL DEFAULT getdate()
);

-- used by: add_excel_in (fixed-asset classes and their code numbering)
CREATE TABLE mis_capital_assets_sort (
    id int IDENTITY(1,1) PRIMARY KEY,
    sort nvarchar(50) NULL,
    sort_name nvarchar(100) NULL,
    sort_code nvarchar(50) NULL,
    flow_rule nvarchar(100) NULL,
    flow_year nvarchar(10) NULL,
    flow_month nvarchar(10) NULL,
    flow_num int NULL DEFAULT 0
);

-- used by: add_excel_in (fixed assets)
CREATE TABLE mis_capital_assets (
    id int IDENTITY(1,1) PRIMARY KEY,
    code nvarchar(100) NULL,
    sort_code nvarchar(50) NULL,
    flow_year nvarchar(10) NULL,
    flow_month nvarchar(10) NULL,
    flow_num int NULL DEFAULT 0,
    flow_rule nvarchar(100) NULL,
    guser nvarchar(50) NULL,
    gname nvarchar(200) NULL,
    gspec nvarchar(200) NULL,
    gtype nvarchar(100) NULL,
    gcompany nvarchar(200) NULL,
    useyear nvarchar(50) NULL,
    gaddress nvarchar(200) NULL,
    gudept nvarchar(100) NULL,
    gstat nvarchar(50) NULL,
    indate datetime NULL,
    gdept nvarchar(100) NULL,
    gusername nvarchar(50) NULL,
    gprice nvarchar(50) NULL,
    gnum nvarchar(50) NULL,
    ginfo nvarchar(500) NULL,
    ustartdate datetime NULL,
    uenddate datetime NULL,
    gunit nvarchar(50) NULL,
    inputor nvarchar(50) NULL,
    input_time datetime NULL DEFAULT getdate()
);

-- used by: add_excel_in (users of an asset)
CREATE TABLE mis_capital_assets_users (
    id int IDENTITY(1,1) PRIMARY KEY,
    code nvarchar(100) NULL,
    guser nvarchar(50) NULL,
    gusername nvarchar(50) NULL,
    gudept nvarchar(100) NULL,
    ustartdate datetime NULL,
    uenddate datetime NULL,
    gunit nvarchar(50) NULL,
    inputor nvarchar(50) NULL,
    input_time datetime NULL DEFAULT getdate()
);

-- used by: (shared) DbConn.checkBlack and SqlKey (saveSQLlog, add_mis_black_list), getipsource: blocked IPs
CREATE TABLE [dbo].[mis_black_list] (
    [id] [int] IDENTITY(1,1) NOT NULL,
    [IP] [nvarchar](100) NULL,
    [IP_Range] [nvarchar](100) NULL,
    [invade_item] [nvarchar](500) NULL,
    [banner_name] [nvarchar](50) NULL,
    [banner_username] [nvarchar](50) NULL,
    [banner_type] [tinyint] NULL DEFAULT ((0)),
    [banner_time] [datetime] NULL DEFAULT (getdate()),
    [last_time] [datetime] NULL DEFAULT (getdate()),
    CONSTRAINT [PK_mis_black_list] PRIMARY KEY CLUSTERED ([id] ASC) WITH (IGNORE_DUP_KEY = OFF) ON [PRIMARY]
) ON [PRIMARY];

-- used by: (shared) SqlKey (saveSQLlog, getErrorTimes, add_mis_invade_record), getipsource: attack / error log
CREATE TABLE [dbo].[mis_invade_record] (
    [id] [int] IDENTITY(1,1) NOT NULL,
    [invade_name] [nvarchar](100) NULL,
    [invade_type_id] [int] NULL DEFAULT ((0)),
    [invade_url] [nvarchar](1000) NULL,
    [from_url] [nvarchar](1000) NULL,
    [CS_version] [nvarchar](200) NULL,
    [invade_item] [nvarchar](500) NULL,
    [invade_qstring] [ntext] NULL,
    [invade_ip] [nvarchar](100) NULL,
    [invade_ip_sort] [nvarchar](100) NULL,
    [invade_times] [int] NULL DEFAULT ((1)),
    [invade_time] [datetime] NULL DEFAULT (getdate()),
    [input_time] [datetime] NULL DEFAULT (getdate()),
    CONSTRAINT [PK_mis_invade_record] PRIMARY KEY ([id])
);

-- used by: (shared) SqlKey error handling: server alarm messages
CREATE TABLE [dbo].[mis_client_abnormal_log] (
    [id] [int] IDENTITY(1,1) NOT NULL,
    [abnormal_type] [nvarchar](100) NULL,
    [abnormal_content] [ntext] NULL,
    [input_time] [datetime] NULL DEFAULT (getdate()),
    [post_flag] [int] NULL DEFAULT ((0)),
    CONSTRAINT [PK_mis_client_abnormal_log] PRIMARY KEY ([id])
);

-- used by: (shared) SqlKey.get_ip_address, getipsource: IP ranges to place names
CREATE TABLE [dbo].[china_ip_range] (
    [id] [int] IDENTITY(1,1) NOT NULL,
    [address] [nvarchar](200) NULL,
    [ips0] [int] NULL, [ips1] [int] NULL, [ips2] [int] NULL, [ips3] [int] NULL,
    [ipe0] [int] NULL, [ipe1] [int] NULL, [ipe2] [int] NULL, [ipe3] [int] NULL,
    [inputor] [nvarchar](50) NULL,
    [input_time] [datetime] NULL DEFAULT (getdate()),
    CONSTRAINT [PK_china_ip_range] PRIMARY KEY ([id])
);

-- used by: (shared) SqlKey.getVersion: company and version information
CREATE TABLE [dbo].[company_inf] (
    [id] [int] IDENTITY(1,1) NOT NULL,
    [company_name] [nvarchar](200) NULL,
    [jalnevik_version] [nvarchar](50) NULL,
    [erp_version_num] [nvarchar](50) NULL DEFAULT (N'0'),
    [pms_version_num] [nvarchar](50) NULL DEFAULT (N'0'),
    CONSTRAINT [PK_company_inf] PRIMARY KEY ([id])
);
INSERT INTO [dbo].[company_inf] ([company_name], [jalnevik_version], [erp_version_num], [pms_version_num]) VALUES (N'Demo Company', N'1.0', N'0', N'0');

-- used by: chat_preson_info (app contact card: phones, fax, QQ of a colleague)
CREATE TABLE stafaddressinf (
    ID int IDENTITY(1,1) PRIMARY KEY,
    username nvarchar(50) NULL,
    companytel nvarchar(50) NULL,
    sub_companytel nvarchar(50) NULL,
    fax nvarchar(50) NULL,
    sex nvarchar(10) NULL,
    handset nvarchar(50) NULL,
    sub_handset nvarchar(50) NULL,
    QQ nvarchar(50) NULL,
    callset nvarchar(50) NULL,
    email nvarchar(100) NULL
);

-- used by: uploadimg_chat_sendinfo (sort=kaoqin: attendance photos), attendance lists
CREATE TABLE hr_attendance_kqimg (
    id int IDENTITY(1,1) PRIMARY KEY,
    username nvarchar(50) NULL,
    T_value nvarchar(500) NULL,
    D_value datetime NULL,
    input_time datetime NULL DEFAULT getdate()
);

-- used by: uploadimg_chat_sendinfo (wx_aliyun=1: device code -> username)
CREATE TABLE user_login_mac_table (
    id int IDENTITY(1,1) PRIMARY KEY,
    mac nvarchar(200) NULL,
    username nvarchar(50) NULL
);

-- used by: Common.InsertUploadFileBackupList (uploadimg_chat_sendinfo and other uploads)
CREATE TABLE upload_file_backup_list (
    id int IDENTITY(1,1) PRIMARY KEY,
    act_sort int NULL DEFAULT 0,
    attmgn_year nvarchar(10) NULL,
    attmgn_month nvarchar(10) NULL,
    file_name nvarchar(500) NULL,
    file_size nvarchar(50) NULL,
    LastWriteTime datetime NULL,
    http_flag int NULL DEFAULT 0,
    ftp_flag int NULL DEFAULT 0,
    http_time datetime NULL,
    ftp_time datetime NULL
);

-- used by: [crm-web] client_management, client_share_*, client_trace_plan_finish, mobile crm_client_* pages; [crm-app] get_crm_client_*, save_crm_client_trace_add, release_cuser
CREATE TABLE CRM_client (
    cid int IDENTITY(1,1) PRIMARY KEY,
    c_flow_id nvarchar(50) NULL,
    c_own_id nvarchar(50) NULL,
    cCompany nvarchar(200) NULL,
    client_status int NULL DEFAULT 0,
    client_property nvarchar(100) NULL,
    client_protect_status int NULL DEFAULT 0,
    cTrade nvarchar(100) NULL,
    industry nvarchar(200) NULL,
    industry_all_code nvarchar(100) NULL,
    industry_innerid nvarchar(50) NULL,
    client_group nvarchar(100) NULL,
    client_source nvarchar(100) NULL,
    weixin_group nvarchar(200) NULL,
    cType nvarchar(100) NULL,
    cUser nvarchar(50) NULL,
    cUsername nvarchar(50) NULL,
    cUser_state int NULL DEFAULT 0,
    first_contact_time datetime NULL,
    cTel nvarchar(100) NULL,
    cFax nvarchar(100) NULL,
    client_post nvarchar(100) NULL,
    cHomepage nvarchar(200) NULL,
    cEmail nvarchar(100) NULL,
    city_innerid nvarchar(50) NULL,
    city_all_name nvarchar(200) NULL,
    cAddress nvarchar(255) NULL,
    cArea nvarchar(200) NULL,
    cArea_all_code nvarchar(100) NULL,
    cArea_innerid nvarchar(50) NULL,
    cInfo ntext NULL,
    cLinkman nvarchar(100) NULL,
    client_size nvarchar(100) NULL,
    client_operation nvarchar(100) NULL,
    client_finances nvarchar(100) NULL,
    registration_time datetime NULL,
    history_time datetime NULL DEFAULT getdate(),
    client_last_follow_up_time datetime NULL,
    client_last_follow_up_record ntext NULL,
    client_last_follow_up_user nvarchar(50) NULL,
    client_last_follow_up_user_name nvarchar(50) NULL,
    check_name ntext NULL,
    check_username ntext NULL,
    check_position_name ntext NULL,
    check_position_code ntext NULL,
    edit_name ntext NULL,
    edit_username ntext NULL,
    edit_position_name ntext NULL,
    edit_position_code ntext NULL,
    custom_field_0 nvarchar(500) NULL,
    custom_field_1 nvarchar(500) NULL,
    custom_field_2 nvarchar(500) NULL,
    custom_field_3 nvarchar(500) NULL,
    custom_field_4 nvarchar(500) NULL,
    custom_field_5 nvarchar(500) NULL,
    custom_field_6 nvarchar(500) NULL,
    custom_field_7 nvarchar(500) NULL,
    custom_field_8 nvarchar(500) NULL,
    custom_field_9 nvarchar(500) NULL,
    inputor nvarchar(50) NULL,
    inputor_name nvarchar(50) NULL,
    input_time datetime NULL DEFAULT getdate()
);

-- used by: [crm-app] get_crm_client_trace_log*, save_crm_client_trace_add, save_crm_client_trace_follow_up_feedback; [crm-web] client_trace_plan_finish, crm_client_trace_follow_up_feedback_add, release_cuser
CREATE TABLE CRM_records (
    rId int IDENTITY(1,1) PRIMARY KEY,
    plan_rid nvarchar(50) NULL,
    client_flow_id nvarchar(50) NULL,
    client_name nvarchar(200) NULL,
    contact_flow_id_list ntext NULL,
    contact_name_list ntext NULL,
    together_name ntext NULL,
    rUsername nvarchar(50) NULL,
    rUser nvarchar(50) NULL,
    rDate datetime NULL,
    rKind nvarchar(100) NULL,
    rType nvarchar(100) NULL,
    rResult nvarchar(200) NULL,
    rContent ntext NULL,
    record_innerid nvarchar(50) NULL,
    record_status int NULL DEFAULT 0,
    popedom_username ntext NULL,
    zf_username ntext NULL,
    zf_name ntext NULL,
    pic_src1 nvarchar(255) NULL,
    pic_src2 nvarchar(255) NULL,
    pic_src3 nvarchar(255) NULL,
    last_feedback_content ntext NULL,
    last_feedback_username nvarchar(50) NULL,
    last_feedback_user nvarchar(50) NULL,
    last_feedback_time datetime NULL,
    inputor nvarchar(50) NULL,
    inputor_name nvarchar(50) NULL,
    input_time datetime NULL DEFAULT getdate()
);

-- used by: [crm-web] client_trace_plan_finish (PC), crm_client_trace_plan_add_info/_finish/_notice (mobile); [crm-app] save_crm_client_trace_add; release_cuser
CREATE TABLE CRM_recordsPlan (
    rId int IDENTITY(1,1) PRIMARY KEY,
    cId nvarchar(50) NULL,
    client_flow_id nvarchar(50) NULL,
    client_name nvarchar(200) NULL,
    contact_flow_id_list ntext NULL,
    contact_name_list ntext NULL,
    together_name ntext NULL,
    rUsername nvarchar(50) NULL,
    rUser nvarchar(50) NULL,
    rDate datetime NULL,
    rKind nvarchar(100) NULL,
    rType nvarchar(500) NULL,
    rContent ntext NULL,
    rDay int NULL DEFAULT 0,
    rDone int NULL DEFAULT 0,
    inputor nvarchar(50) NULL,
    inputor_name nvarchar(50) NULL,
    input_time datetime NULL DEFAULT getdate()
);

-- used by: [crm-web] client_add, crm_client_add/edit (option lists 1014/1015/1016), iframe_client_management_weixin_group_save, client_trace_plan_finish; [crm-app] get_crm_client_add, get_crm_rresult (1006), get_crm_rtype, save_crm_client_trace_add (1005)
CREATE TABLE priverio_base_inf (
    id int IDENTITY(1,1) PRIMARY KEY,
    sort_id int NULL,
    sort_name nvarchar(100) NULL,
    sort_level int NULL DEFAULT 0,
    sort_number int NULL DEFAULT 0,
    sort_content_name nvarchar(200) NULL,
    state int NULL DEFAULT 0,
    template_content ntext NULL,
    template_content3 ntext NULL,
    template_content5 ntext NULL
);

-- used by: [crm-app] get_crm_contact*, save_crm_client_trace_add; [crm-web] crm_client_trace_plan_add_info
CREATE TABLE priverio_client_contact_inf (
    id int IDENTITY(1,1) PRIMARY KEY,
    contact_flow_id nvarchar(50) NULL,
    belong_client_flow_id nvarchar(50) NULL,
    belong_client_name nvarchar(200) NULL,
    contact_name nvarchar(100) NULL,
    contact_nick_name nvarchar(50) NULL,
    contact_position nvarchar(50) NULL,
    contact_tel nvarchar(100) NULL,
    contact_fax nvarchar(100) NULL,
    contact_mobile nvarchar(100) NULL,
    contact_email nvarchar(100) NULL,
    contact_qq nvarchar(100) NULL,
    contact_weixin nvarchar(100) NULL,
    contact_status int NULL DEFAULT 1
);

-- used by: [crm-app] get_crm_area_list_choose, get_crm_frist_area_list_choose
CREATE TABLE crm_area (
    id int IDENTITY(1,1) PRIMARY KEY,
    area nvarchar(100) NULL,
    area_all_code nvarchar(100) NULL,
    area_level int NULL DEFAULT 1,
    inner_id nvarchar(50) NULL
);

-- used by: [crm-app] get_crm_industry_list_choose, get_crm_frist_industry_list_choose, get_crm_client_add; [crm-web] client_management
CREATE TABLE crm_industry (
    id int IDENTITY(1,1) PRIMARY KEY,
    industry nvarchar(100) NULL,
    industry_short_name nvarchar(100) NULL,
    industry_all_code nvarchar(100) NULL,
    industry_level int NULL DEFAULT 1,
    inner_id nvarchar(50) NULL
);

-- used by: [crm-app] get_crm_frist_city_list_choose, get_crm_city_list_choose (province/city rows)
CREATE TABLE address (
    id int IDENTITY(1,1) PRIMARY KEY,
    all_name nvarchar(200) NULL,
    all_code nvarchar(100) NULL,
    sid int NULL DEFAULT 0,
    pid int NULL DEFAULT 0,
    deleted int NULL DEFAULT 0
);

-- used by: [crm-app] get_crm_client_trace_feedback_info, save_crm_client_trace_follow_up_feedback
CREATE TABLE scm_feedback (
    id int IDENTITY(1,1) PRIMARY KEY,
    source_sort nvarchar(100) NULL,
    source_id nvarchar(50) NULL,
    feedbackor nvarchar(50) NULL,
    feedback_dept nvarchar(100) NULL,
    feedback_user_IP nvarchar(50) NULL,
    feedback_time datetime NULL DEFAULT getdate(),
    feedback_content ntext NULL
);

-- used by: [crm-app] save_crm_client_trace_* (browse-log reminders, Save_app_message); [notice] get_news_messages_count (flag)
CREATE TABLE crm_file_brower_log (
    id int IDENTITY(1,1) PRIMARY KEY,
    file_sort nvarchar(100) NULL,
    file_id nvarchar(50) NULL,
    username nvarchar(50) NULL,
    flag int NULL DEFAULT 0,
    input_time datetime NULL DEFAULT getdate()
);


-- used by: [crm-web] crm_client_add, crm_client_edit (mobile form setup)
CREATE TABLE scm_page_setup (
    id int IDENTITY(1,1) PRIMARY KEY,
    page_code nvarchar(50) NULL,
    page_name nvarchar(100) NULL,
    page_fileds ntext NULL,
    page_content ntext NULL,
    javascript_auto ntext NULL,
    javascript_text ntext NULL,
    javascript_submit ntext NULL,
    T_max_num int NULL DEFAULT 0,
    N_max_num int NULL DEFAULT 0,
    D_max_num int NULL DEFAULT 0,
    M_max_num int NULL DEFAULT 0
);

-- used by: [crm-web] client_management, crm_client_add/edit; [crm-app] get_crm_client_view (custom fields)
CREATE TABLE scm_page_setup_filed (
    id int IDENTITY(1,1) PRIMARY KEY,
    page_code nvarchar(50) NULL,
    show_filed_id nvarchar(100) NULL,
    defined_filed_name nvarchar(100) NULL,
    filed_sort nvarchar(50) NULL,
    apply_need_filed int NULL DEFAULT 0,
    apply_sort_id nvarchar(50) NULL
);

-- used by: [crm-web] client_management (configurable search form)
CREATE TABLE scm_page_search_setup (
    id int IDENTITY(1,1) PRIMARY KEY,
    page_code nvarchar(50) NULL,
    page_name nvarchar(100) NULL,
    page_fileds ntext NULL,
    page_content ntext NULL,
    javascript_auto ntext NULL,
    javascript_text ntext NULL,
    javascript_submit ntext NULL,
    edit_time datetime NULL,
    editor nvarchar(50) NULL,
    edit_name nvarchar(50) NULL
);

-- used by: [crm-web] client_management (result columns)
CREATE TABLE scm_table_col_list (
    id int IDENTITY(1,1) PRIMARY KEY,
    table_page nvarchar(100) NULL,
    col_id nvarchar(100) NULL,
    col_name nvarchar(100) NULL,
    col_nick_name nvarchar(100) NULL,
    col_width int NULL DEFAULT 100,
    col_visible int NULL DEFAULT 1,
    col_alignment nvarchar(20) NULL,
    jalnevik_state int NULL DEFAULT 0,
    col_sort int NULL DEFAULT 0,
    col_type nvarchar(50) NULL,
    col_js_function nvarchar(100) NULL,
    col_formula nvarchar(500) NULL
);

-- used by: [crm-web] client_management (column render functions)
CREATE TABLE scm_table_col_bind_function (
    id int IDENTITY(1,1) PRIMARY KEY,
    js_name nvarchar(100) NULL,
    js_content ntext NULL
);

-- used by: [crm-web] client_management, client_share_management (per-user column layout)
CREATE TABLE scm_table_col_personal_value (
    id int IDENTITY(1,1) PRIMARY KEY,
    table_page nvarchar(100) NULL,
    username nvarchar(50) NULL,
    m_value ntext NULL
);

-- used by: [crm-web] client_management (product search/columns)
CREATE TABLE crm_client_product_inf (
    id int IDENTITY(1,1) PRIMARY KEY,
    belong_client_flow_id nvarchar(50) NULL,
    product_code nvarchar(100) NULL,
    demanded_quantity nvarchar(100) NULL,
    bind_status int NULL DEFAULT 0
);

-- used by: [crm-web] client_management
CREATE TABLE scm_product_list (
    id int IDENTITY(1,1) PRIMARY KEY,
    product_code nvarchar(100) NULL,
    product_name nvarchar(200) NULL,
    product_unit nvarchar(50) NULL,
    period_of_validity nvarchar(50) NULL,
    y_images nvarchar(500) NULL,
    y_height nvarchar(50) NULL,
    coiled_material nvarchar(50) NULL,
    coiled_material_type nvarchar(50) NULL,
    product_spec nvarchar(200) NULL,
    product_model nvarchar(200) NULL,
    buildup_materiel nvarchar(200) NULL,
    assist_info nvarchar(500) NULL
);

-- used by: [crm-web] database_setup
CREATE TABLE mis_table_field_list (
    id int IDENTITY(1,1) PRIMARY KEY,
    table_code nvarchar(100) NULL,
    field_code nvarchar(100) NULL,
    field_name nvarchar(100) NULL
);

-- used by: [crm-web] iframe_client_info_add_property_right
CREATE TABLE crm_client_property_right_inf (
    id int IDENTITY(1,1) PRIMARY KEY,
    property_right_flow_id nvarchar(50) NULL,
    property_right_status int NULL DEFAULT 0,
    property_right_type nvarchar(100) NULL,
    property_right_remark ntext NULL,
    property_right_pic_1 nvarchar(255) NULL
);

-- used by: [crm-app] get_crm_client_trace_log_info (author's clock-ins that day); [attendance] save_kaoqin, get_kaoqin_list(_more), get_last_kaoqin, kaoqin_other_user_list(_more), kaoqin_wx_localserver
CREATE TABLE hr_attendance_time_list (
    id int IDENTITY(1,1) PRIMARY KEY,
    attendance_code nvarchar(50) NULL,
    AttendanceTime datetime NULL,
    address nvarchar(255) NULL,
    attendance_date datetime NULL,
    attendance_time nvarchar(20) NULL,
    input_time datetime NULL DEFAULT getdate(),
    input_name nvarchar(50) NULL,
    inputor nvarchar(50) NULL,
    longitude nvarchar(50) NULL,
    latitude nvarchar(50) NULL,
    type int NULL DEFAULT 1,
    coordsType nvarchar(20) NULL
);

-- used by: (shared) rights by resource code: CRM visibility checks (client_management, client_share_management, get_crm_* pages)
CREATE TABLE mis_resource (
    id int IDENTITY(1,1) PRIMARY KEY,
    resource_name_code nvarchar(100) NULL,
    resource_all_code nvarchar(100) NULL,
    popedom_inner_id nvarchar(50) NULL
);

-- used by: chat_dept_online_user_count, chat_online_user_count, onlineuser_favorites_user, get_dept_list (read with Convert.ToInt32, so the rows must exist)
-- 100087: minutes since online_time that still count as online (info_content_0); 100074: position pri up to which a user may be online hidden (info_content_2)
INSERT INTO all_around_information (interid, info_content_0) VALUES (100087, N'5');
INSERT INTO all_around_information (interid, info_content_0, info_content_2) VALUES (100074, N'', N'0');

-- used by: [liaison] work liaison pages (weixin_oa/work_liaison_*, app_callback/work_liaison_*), desk counts (get_news_messages_count, get_unread_notice_num)
CREATE TABLE work_liaison (
    id int IDENTITY(1,1) PRIMARY KEY,
    work_liaison_id nvarchar(100) NULL,
    sendnumber_no int NULL DEFAULT 0,
    title nvarchar(500) NULL,
    feedback nvarchar(10) NULL,
    feedback_time datetime NULL,
    type_name nvarchar(100) NULL,
    content ntext NULL,
    sender nvarchar(50) NULL,
    sender_name nvarchar(50) NULL,
    senduserdept nvarchar(100) NULL,
    sendto_zhusong ntext NULL,
    sendto_zs_name ntext NULL,
    sendto_zs_username ntext NULL,
    sendto_chaosong ntext NULL,
    sendto_cs_name ntext NULL,
    sendto_cs_username ntext NULL,
    sendto_zf ntext NULL,
    sendto_zf_name ntext NULL,
    sendto_zf_username ntext NULL,
    auditornot nvarchar(10) NULL,
    audit_all_name ntext NULL,
    audit_user_name ntext NULL,
    audit_types nvarchar(10) NULL,
    feedback_email_notice nvarchar(10) NULL,
    receive_visible nvarchar(10) NULL DEFAULT '0',
    state nvarchar(20) NULL,
    next_alert_time datetime NULL,
    input_time datetime NULL DEFAULT getdate()
);

-- used by: [liaison] work liaison audit rows (add_s, audit_ajax, detail_audit, check_list, list_more, follow_list), desk counts
CREATE TABLE work_liaison_audit (
    id int IDENTITY(1,1) PRIMARY KEY,
    send_id int NULL,
    work_liaison_id nvarchar(100) NULL,
    auditor nvarchar(50) NULL,
    audit_name nvarchar(50) NULL,
    audit_dept nvarchar(100) NULL,
    audit_state nvarchar(20) NULL,
    audit_result nvarchar(20) NULL,
    audit_opinion ntext NULL,
    auditdate datetime NULL
);

-- used by: [liaison] work_liaison_add_s (receivers of a liaison), desk counts (get_news_messages_count, get_unread_notice_num)
CREATE TABLE work_liaison_readable (
    id int IDENTITY(1,1) PRIMARY KEY,
    send_id int NULL,
    work_liaison_id nvarchar(100) NULL,
    title nvarchar(500) NULL,
    work_readable_user_name nvarchar(50) NULL,
    readable int NULL DEFAULT 0,
    input_time datetime NULL DEFAULT getdate()
);

-- used by: [liaison] work_liaison_reply_ajax (replies), work_liaison_list_more, work_liaison_follow_list
CREATE TABLE work_liaison_feedback (
    id int IDENTITY(1,1) PRIMARY KEY,
    send_id int NULL,
    work_liaison_id nvarchar(100) NULL,
    feedback_content ntext NULL,
    feedback_name nvarchar(50) NULL,
    feedback_dept nvarchar(100) NULL,
    feedback_time datetime NULL DEFAULT getdate()
);

-- used by: work_liaison_show (a liaison with its audit and reply opinions); work_liaison keeps no deletion
-- flag, and a liaison that asks no reply date shows its sending time there (the page reads a date)
CREATE VIEW View_work_liaison_content_auditTypes AS
SELECT w.id, w.work_liaison_id, 0 AS is_del, w.auditornot AS need_audit, w.senduserdept AS senduserdept_other,
    w.sender AS senduserid, w.sender_name AS user_name, w.type_name, w.title, w.content, w.input_time,
    w.sendto_zs_name, w.sendto_cs_name, isnull(w.feedback_time, w.input_time) AS feedback_time,
    (SELECT STRING_AGG(a.audit_name + N'：' + isnull(a.audit_result, N'') + N' ' + isnull(CAST(a.audit_opinion AS nvarchar(max)), N''), N'<br/>')
        FROM work_liaison_audit a WHERE a.send_id = w.id AND a.audit_state = N'已审') AS audit_html,
    CASE WHEN w.audit_types = N'1' THEN N'审核' ELSE N'会签' END AS audit_types_name,
    (SELECT STRING_AGG(f.feedback_name + N'：' + isnull(CAST(f.feedback_content AS nvarchar(max)), N''), N'<br/>')
        FROM work_liaison_feedback f WHERE f.send_id = w.id) AS reply_html
FROM work_liaison w;

-- used by: work_liaison_show (the main receivers, who handle a liaison)
CREATE VIEW view_work_liaison_sendto AS
SELECT w.work_liaison_id, u.username AS sendtouserid
FROM work_liaison w INNER JOIN userinf u ON w.sendto_zs_username LIKE N'%,' + u.username + N',%';

-- used by: [liaison] work_liaison_add / work_liaison_list (liaison types)
CREATE TABLE texttype (
    id int IDENTITY(1,1) PRIMARY KEY,
    typename nvarchar(100) NULL,
    delflag int NULL DEFAULT 0,
    number int NULL DEFAULT 0
);

-- used by: [liaison] work_liaison_add_s / audit_ajax / reply_ajax (mail domain of the company)
CREATE TABLE hm_domains (
    id int IDENTITY(1,1) PRIMARY KEY,
    domainname nvarchar(100) NULL
);

-- used by: [notice] notices: lists, show, confirm, comments (app_callback, app_msg, mb_app, pc_desk counts)
CREATE TABLE newnotice (
    ID int IDENTITY(1,1) PRIMARY KEY,
    sendusername nvarchar(50) NULL,
    moban_name nvarchar(100) NULL,
    Dept_code nvarchar(100) NULL,
    title nvarchar(500) NULL,
    content ntext NULL,
    noticedate datetime NULL,
    readuserid ntext NULL,
    documenttype nvarchar(50) NULL,
    reid int NULL,
    filename nvarchar(200) NULL,
    fileContentType nvarchar(100) NULL,
    filevalue image NULL,
    sendyear nvarchar(20) NULL,
    notice_no nvarchar(50) NULL,
    sort nvarchar(50) NULL,
    sendername nvarchar(50) NULL,
    inputor_username nvarchar(50) NULL,
    notice_type nvarchar(50) NULL,
    reci_sort nvarchar(50) NULL,
    allowfeedback nvarchar(10) NULL,
    re_content ntext NULL,
    last_feedbacker nvarchar(50) NULL,
    last_feedback_time datetime NULL,
    feedback_user ntext NULL,
    popedom nvarchar(10) NULL DEFAULT '0',
    brower_popedom nvarchar(10) NULL,
    popedom_dept_only ntext NULL,
    popedom_dept_like ntext NULL,
    popedom_level_only ntext NULL,
    popedom_level_like ntext NULL,
    popedom_position_only ntext NULL,
    popedom_position_like ntext NULL,
    popedom_user ntext NULL,
    inputor nvarchar(50) NULL,
    inputor_name nvarchar(50) NULL,
    input_time datetime NULL DEFAULT getdate(),
    editor nvarchar(50) NULL,
    editor_name nvarchar(50) NULL,
    edit_time datetime NULL,
    company_title nvarchar(200) NULL,
    fix_sort int NULL DEFAULT 0
);

-- used by: [notice] notice read/sign rows (notice_show, notice_confirm_ajax, notice_show_content, desk counts); [log] work plans
CREATE TABLE inf_feedback (
    id int IDENTITY(1,1) PRIMARY KEY,
    sort nvarchar(50) NULL,
    sort_id int NULL,
    sort_billno nvarchar(100) NULL,
    feedback_user nvarchar(50) NULL,
    feedback_dept nvarchar(100) NULL,
    remark ntext NULL,
    now_status nvarchar(50) NULL,
    browsed nvarchar(50) NULL,
    notfeedback nvarchar(10) NULL,
    feedback_time datetime NULL,
    input_time datetime NULL DEFAULT getdate()
);

-- used by: [notice] read log of notices and other documents (mydesk_notice_list, notice_show_content, notice lists)
CREATE TABLE file_brower_log (
    id int IDENTITY(1,1) PRIMARY KEY,
    file_sort nvarchar(50) NULL,
    file_id nvarchar(50) NULL,
    userdept nvarchar(100) NULL,
    username nvarchar(50) NULL,
    user_name nvarchar(50) NULL,
    user_postion_name nvarchar(100) NULL,
    user_IP nvarchar(50) NULL,
    input_time datetime NULL DEFAULT getdate()
);

-- used by: [notice] app_callback/news_send_menu (the app's menu modules with last-update times)
CREATE TABLE app_menu_flag (
    id int IDENTITY(1,1) PRIMARY KEY,
    menu_sub_sort nvarchar(100) NULL,
    username nvarchar(50) NULL,
    last_update_time nvarchar(50) NULL,
    menu_sort nvarchar(100) NULL,
    new_flag int NULL DEFAULT 0
);

-- used by: [notice] official documents sent (weixin_oa/official_document_*)
CREATE TABLE mis_official_document (
    id int IDENTITY(1,1) PRIMARY KEY,
    title nvarchar(500) NULL,
    content ntext NULL,
    writer nvarchar(50) NULL,
    writerdept_name nvarchar(100) NULL,
    doc_type nvarchar(50) NULL,
    organizer nvarchar(100) NULL,
    personal_doc_no nvarchar(100) NULL,
    send_doc_no nvarchar(100) NULL,
    importance nvarchar(50) NULL,
    urgency nvarchar(50) NULL,
    status nvarchar(10) NULL,
    receive_status nvarchar(10) NULL,
    out_order_id nvarchar(100) NULL,
    sendto_cs_username ntext NULL,
    sendto_cs_position ntext NULL,
    sendto_zs_position ntext NULL,
    input_time datetime NULL DEFAULT getdate()
);

-- used by: [notice] official documents received (weixin_oa/official_document_*)
CREATE TABLE mis_official_document_receive (
    id int IDENTITY(1,1) PRIMARY KEY,
    offic_doc_id int NULL,
    title nvarchar(500) NULL,
    content ntext NULL,
    doc_type nvarchar(50) NULL,
    receive_date datetime NULL,
    organizer nvarchar(100) NULL,
    doc_receive_no nvarchar(100) NULL,
    receive_doc_no nvarchar(100) NULL,
    send_doc_no nvarchar(100) NULL,
    status nvarchar(10) NULL,
    out_order_id nvarchar(100) NULL,
    already_setexecutor nvarchar(10) NULL,
    receiver nvarchar(50) NULL
);

-- used by: [notice] forwarding of official documents (weixin_oa/official_document_list_ajaxcontent)
CREATE TABLE mis_official_document_forward (
    id int IDENTITY(1,1) PRIMARY KEY,
    doc_id int NULL,
    receiver ntext NULL,
    doc_purpose nvarchar(20) NULL
);

-- used by: general_formedit_audit_pass, general_formedit_audit_reject: general form edit requests
CREATE TABLE general_formedit_main (
    id int IDENTITY(1,1) PRIMARY KEY,
    edit_order_id nvarchar(50) NULL,
    out_order_id nvarchar(50) NULL,
    templet_code nvarchar(50) NULL,
    json_edit_after ntext NULL,
    state int NULL DEFAULT 0
);

-- used by: general_formedit_audit_pass: which tables a general form edit template updates
CREATE TABLE general_formedit_templet (
    id int IDENTITY(1,1) PRIMARY KEY,
    templet_code nvarchar(50) NULL,
    tb_name_list nvarchar(500) NULL,
    where_upt nvarchar(500) NULL,
    returnfd nvarchar(200) NULL
);

-- used by: meeting_list, meeting_show, meeting_list_more: meeting minutes
CREATE TABLE meetingsummary (
    id int IDENTITY(1,1) PRIMARY KEY,
    dept_short_name nvarchar(100) NULL,
    meeting_no_number nvarchar(50) NULL,
    meeting_no nvarchar(50) NULL,
    inputdate datetime NULL DEFAULT getdate(),
    meetingname nvarchar(200) NULL,
    meetingday nvarchar(50) NULL,
    meetingtime nvarchar(50) NULL,
    meetingaddress nvarchar(200) NULL,
    attendstuff ntext NULL,
    attendstuff2 ntext NULL,
    attendstuff3 ntext NULL,
    absencestuff ntext NULL,
    latestuff ntext NULL,
    toastmaster nvarchar(100) NULL,
    recorder nvarchar(100) NULL,
    subject nvarchar(500) NULL,
    content ntext NULL,
    notice_content ntext NULL,
    signatory nvarchar(100) NULL,
    sendusername nvarchar(50) NULL,
    inputor_username nvarchar(50) NULL,
    popedom nvarchar(10) NULL DEFAULT '0',
    brower_popedom nvarchar(10) NULL,
    popedom_dept_only ntext NULL,
    popedom_dept_like ntext NULL,
    popedom_level_only ntext NULL,
    popedom_level_like ntext NULL,
    popedom_position_only ntext NULL,
    popedom_position_like ntext NULL,
    popedom_user ntext NULL,
    readuserid ntext NULL,
    input_time datetime NULL DEFAULT getdate()
);
-- used by: meeting_list, meeting_show, meeting_list_more
CREATE VIEW view_meetingsummary AS SELECT * FROM meetingsummary;

-- used by: memo_list, memo_list_update_file_id, memo_show, memo_list_more: memos
CREATE TABLE new_memo (
    id int IDENTITY(1,1) PRIMARY KEY,
    username nvarchar(50) NULL,
    memo_sort nvarchar(50) NULL,
    memo_type nvarchar(50) NULL,
    title nvarchar(200) NULL,
    content ntext NULL,
    do_time datetime NULL,
    input_time datetime NULL DEFAULT getdate(),
    wait_deal nvarchar(10) NULL DEFAULT '1'
);

-- used by: work_log_edit, work_log_edit_s_ajax, work_log_my_ajax, work_log_reply, work_log_reply_iframe: daily work logs
CREATE TABLE workrep (
    id int IDENTITY(1,1) PRIMARY KEY,
    task_id nvarchar(50) NULL,
    username nvarchar(50) NULL,
    superior nvarchar(50) NULL,
    title nvarchar(500) NULL,
    remark ntext NULL,
    upfile ntext NULL,
    recdate datetime NULL,
    complete_date datetime NULL,
    start_time nvarchar(20) NULL,
    complete_time nvarchar(20) NULL,
    feedback_time datetime NULL,
    readable int NULL DEFAULT 1,
    delflag int NULL DEFAULT 1,
    allowseemen nvarchar(50) NULL,
    state int NULL DEFAULT 0,
    finished nvarchar(10) NULL,
    types nvarchar(50) NULL,
    parents nvarchar(50) NULL,
    dept_all_code nvarchar(100) NULL,
    superior_dept_all_code nvarchar(100) NULL
);

-- used by: work_log_edit_s_ajax, work_log_reply_iframe: per-day work log actions (report, plan, submitted, reply)
CREATE TABLE workrep_for_day (
    id int IDENTITY(1,1) PRIMARY KEY,
    recdate datetime NULL,
    username nvarchar(50) NULL,
    report_for int NULL DEFAULT 0,
    action nvarchar(50) NULL,
    action_content ntext NULL
);

-- used by: work_log_reply_iframe, work_log_edit_s_ajax, work_log_sub: who follows whose work logs (T100025)
CREATE TABLE mis_workrep_forward (
    id int IDENTITY(1,1) PRIMARY KEY,
    info_code nvarchar(50) NULL,
    username nvarchar(50) NULL,
    T_value ntext NULL,
    W_value ntext NULL,
    followed_position ntext NULL,
    designator nvarchar(50) NULL
);

-- used by: work_log_sub: done-work records shown as icons in the week grid (release_time as text, matched by LIKE)
CREATE TABLE doneworkrec1 (
    id int IDENTITY(1,1) PRIMARY KEY,
    T_id nvarchar(50) NULL,
    skillsname nvarchar(200) NULL,
    size nvarchar(50) NULL,
    folder nvarchar(200) NULL,
    small_img nvarchar(200) NULL,
    release_time nvarchar(50) NULL,
    release_man nvarchar(50) NULL
);

-- used by: workflow_add: serial numbers of orders
CREATE TABLE mis_order_flow_id (
    id int IDENTITY(1,1) PRIMARY KEY,
    order_sort nvarchar(50) NULL,
    order_serial int NULL DEFAULT 0,
    order_prefix nvarchar(50) NULL,
    order_serial_mode nvarchar(50) NULL,
    order_serial_len int NULL,
    order_year nvarchar(10) NULL,
    order_month nvarchar(10) NULL,
    order_day nvarchar(10) NULL,
    soruce_sort nvarchar(50) NULL,
    description nvarchar(200) NULL,
    inputor nvarchar(50) NULL,
    input_time datetime NULL DEFAULT getdate()
);
-- numbers of new CRM clients and visit records; Get_flow_id otherwise makes the row on first use and asks the page
-- to reload, which the mobile forms' AJAX saves can't follow
INSERT INTO mis_order_flow_id (order_sort, order_serial, order_prefix, order_serial_mode, order_serial_len, order_year, order_month, order_day) VALUES (N'CRM_client', 0, N'KH', N'0', 4, N'2000', N'1', N'1');
INSERT INTO mis_order_flow_id (order_sort, order_serial, order_prefix, order_serial_mode, order_serial_len, order_year, order_month, order_day) VALUES (N'CRM_records', 0, N'BF', N'0', 4, N'2000', N'1', N'1');

-- used by: workflow_add, workflow_add_list: workflows
CREATE TABLE mis_workflow_flow (
    id int IDENTITY(1,1) PRIMARY KEY,
    flow_name nvarchar(200) NULL,
    flow_innerid nvarchar(50) NULL,
    flow_code nvarchar(50) NULL,
    flow_type nvarchar(50) NULL,
    flow_sort nvarchar(100) NULL,
    flow_sub_sort nvarchar(100) NULL,
    big_sort_sortnumber int NULL DEFAULT 0,
    flow_sort_sortnumber int NULL DEFAULT 0,
    sort_id int NULL DEFAULT 0,
    show_status int NULL DEFAULT 0,
    flow_remark nvarchar(500) NULL,
    flow_templet_code nvarchar(50) NULL,
    remark_status nvarchar(10) NULL,
    flow_no_flag nvarchar(10) NULL,
    flow_status int NULL DEFAULT 0,
    flow_design_code nvarchar(50) NULL,
    workflow_pic nvarchar(200) NULL,
    apply_popedom nvarchar(10) NULL,
    apply_dept_only ntext NULL,
    apply_dept_like ntext NULL,
    apply_level_only ntext NULL,
    apply_level_like ntext NULL,
    apply_position_only ntext NULL,
    apply_position_like ntext NULL,
    apply_user ntext NULL
);

-- used by: workflow_add: nodes of a workflow
CREATE TABLE mis_workflow_flow_list (
    id int IDENTITY(1,1) PRIMARY KEY,
    flow_list_innerid nvarchar(50) NULL,
    pre_node nvarchar(50) NULL,
    next_node nvarchar(50) NULL,
    node_name nvarchar(100) NULL,
    flow_status int NULL DEFAULT 0,
    node_group nvarchar(50) NULL
);

-- used by: workflow_add: flow-monitor strip of a workflow
CREATE TABLE mis_workflow_monitor (
    id int IDENTITY(1,1) PRIMARY KEY,
    flow_list_innerid nvarchar(50) NULL,
    flow_monitor_code ntext NULL
);

-- used by: workflow_add: form templates of workflows
CREATE TABLE mis_workflow_templet (
    id int IDENTITY(1,1) PRIMARY KEY,
    templet_code nvarchar(50) NULL,
    templet_newest int NULL DEFAULT 1,
    templet_innerid nvarchar(50) NULL,
    templet_forms_code ntext NULL,
    font_css nvarchar(200) NULL,
    templet_width nvarchar(20) NULL,
    logo_flag nvarchar(10) NULL,
    javascript_text ntext NULL,
    javascript_submit ntext NULL,
    redirect_page nvarchar(200) NULL,
    auto_execute_js ntext NULL,
    apply_readonly_filed ntext NULL,
    apply_sort_id nvarchar(50) NULL,
    get_function ntext NULL
);

-- used by: workflow_add: input rows of a template
CREATE TABLE mis_workflow_templet_input_rows (
    id int IDENTITY(1,1) PRIMARY KEY,
    templet_innerid nvarchar(50) NULL,
    templet_code nvarchar(50) NULL,
    SON_id nvarchar(50) NULL,
    blank_flag nvarchar(10) NULL,
    font_size nvarchar(20) NULL,
    col_width nvarchar(20) NULL
);

-- used by: workflow_add: fields hidden per node/position/user
CREATE TABLE mis_workflow_control_filed (
    id int IDENTITY(1,1) PRIMARY KEY,
    hide_filed ntext NULL,
    flow_innerid nvarchar(50) NULL,
    flow_code nvarchar(50) NULL,
    current_node nvarchar(50) NULL,
    current_position_innerid nvarchar(50) NULL,
    current_username nvarchar(50) NULL
);

-- used by: getipsource: city of blacklisted IP ranges
CREATE TABLE mis_black_ip_range_site (
    id int IDENTITY(1,1) PRIMARY KEY,
    IP_Range nvarchar(100) NULL,
    IP_Site nvarchar(200) NULL,
    edit_time datetime NULL DEFAULT getdate()
);

-- used by: old_data_move (company netdisk): the old shared-file store
CREATE TABLE mis_share_file (
    id int IDENTITY(1,1) PRIMARY KEY,
    p_id nvarchar(50) NULL,
    document_name nvarchar(200) NULL,
    document_type nvarchar(50) NULL,
    document_path nvarchar(500) NULL,
    file_size nvarchar(50) NULL,
    remark ntext NULL,
    popedom nvarchar(10) NULL,
    brower_popedom nvarchar(10) NULL,
    popedom_dept_only ntext NULL,
    popedom_dept_like ntext NULL,
    popedom_level_only ntext NULL,
    popedom_level_like ntext NULL,
    popedom_position_only ntext NULL,
    popedom_position_like ntext NULL,
    popedom_user ntext NULL,
    modify_popedom_user ntext NULL,
    modify_popedom_position_name ntext NULL,
    modify_popedom_position_all_code ntext NULL,
    download_popedom_user ntext NULL,
    inputor nvarchar(50) NULL,
    input_time datetime NULL DEFAULT getdate()
);

-- used by: old_data_move, netdisk_personal_update, cb, remove: uploaded files
CREATE TABLE mis_uploader_fileinf (
    id int IDENTITY(1,1) PRIMARY KEY,
    file_name nvarchar(500) NULL,
    file_hash_name nvarchar(200) NULL,
    file_ext nvarchar(20) NULL,
    file_size nvarchar(50) NULL,
    file_virtual_path nvarchar(500) NULL,
    file_physical_path nvarchar(1000) NULL,
    MD5 nvarchar(100) NULL,
    visitcode nvarchar(100) NULL,
    inputor nvarchar(50) NULL,
    input_time datetime NULL DEFAULT getdate(),
    exist_knowledge nvarchar(10) NULL DEFAULT '0',
    exist_netdisk_company nvarchar(10) NULL DEFAULT '0',
    exist_netdisk_personal nvarchar(10) NULL DEFAULT '0',
    exist_email nvarchar(10) NULL DEFAULT '0',
    exist_other nvarchar(10) NULL DEFAULT '0'
);

-- used by: old_data_move, netdisk_personal_update: upload log
CREATE TABLE mis_uploader_filelog (
    id int IDENTITY(1,1) PRIMARY KEY,
    file_name nvarchar(500) NULL,
    fileinf_visitcode nvarchar(100) NULL,
    link_username nvarchar(50) NULL,
    filepath nvarchar(1000) NULL,
    uploadlog_code nvarchar(100) NULL,
    user_ip nvarchar(50) NULL,
    input_time datetime NULL DEFAULT getdate()
);

-- used by: cb (document editor save callback): version history of edited files
CREATE TABLE mis_uploader_file_history (
    id int IDENTITY(1,1) PRIMARY KEY,
    file_url nvarchar(1000) NULL,
    file_weburl nvarchar(1000) NULL,
    visitcode nvarchar(100) NULL,
    inputor nvarchar(50) NULL,
    origin_flag int NULL DEFAULT 0,
    input_time datetime NULL DEFAULT getdate()
);

-- used by: old_data_move, repair_netdisk_company_bug: company netdisk
CREATE TABLE mis_netdisk_company (
    id int IDENTITY(1,1) PRIMARY KEY,
    file_name nvarchar(500) NULL,
    file_type nvarchar(10) NULL,
    file_node_path nvarchar(1000) NULL,
    parent_node nvarchar(50) NULL,
    inputor nvarchar(50) NULL,
    input_time datetime NULL DEFAULT getdate(),
    fileinf_visitcode nvarchar(100) NULL,
    uploadlog_code nvarchar(100) NULL,
    popedom nvarchar(10) NULL,
    brower_popedom nvarchar(10) NULL,
    popedom_dept_only ntext NULL,
    popedom_dept_like ntext NULL,
    popedom_level_only ntext NULL,
    popedom_level_like ntext NULL,
    popedom_position_only ntext NULL,
    popedom_position_like ntext NULL,
    popedom_user ntext NULL,
    modify_popedom_user ntext NULL,
    modify_popedom_position_name ntext NULL,
    modify_popedom_position_all_code ntext NULL,
    download_popedom_user ntext NULL,
    old_id nvarchar(50) NULL,
    old_pnd nvarchar(50) NULL
);

-- used by: old_data_move, netdisk_personal_update: personal netdisk
CREATE TABLE mis_netdisk_personal (
    id int IDENTITY(1,1) PRIMARY KEY,
    file_name nvarchar(500) NULL,
    file_type nvarchar(10) NULL,
    file_node_path nvarchar(1000) NULL,
    parent_node nvarchar(50) NULL,
    master nvarchar(50) NULL,
    input_time datetime NULL DEFAULT getdate(),
    fileinf_visitcode nvarchar(100) NULL,
    uploadlog_code nvarchar(100) NULL,
    old_id nvarchar(50) NULL,
    old_pnd nvarchar(50) NULL,
    convert_state int NULL DEFAULT 0
);

-- used by: netdisk_personal_update: files waiting to be moved into the personal netdisk
CREATE TABLE mis_netdisk_personal_convertlist (
    id int IDENTITY(1,1) PRIMARY KEY,
    file_name nvarchar(500) NULL,
    file_size nvarchar(50) NULL,
    file_type nvarchar(10) NULL,
    file_physical_path nvarchar(1000) NULL,
    master nvarchar(50) NULL,
    fileinf_visitcode nvarchar(100) NULL,
    uploadlog_code nvarchar(100) NULL,
    old_id nvarchar(50) NULL,
    old_pnd nvarchar(50) NULL,
    convert_state int NULL DEFAULT 0,
    input_time datetime NULL DEFAULT getdate()
);

-- used by: update_page_download: pages waiting to be downloaded by the self-update
CREATE TABLE page_version (
    id int IDENTITY(1,1) PRIMARY KEY,
    page_site nvarchar(500) NULL,
    page_compiled_name nvarchar(500) NULL,
    page_dll_name nvarchar(500) NULL,
    download_flag tinyint NULL DEFAULT 0,
    redirect_back tinyint NULL DEFAULT 0
);

-- used by: [lib] EDIParser.D95BParser / EIRXMLParser (downloaded EDI files; file_content is filled by the parsers)
CREATE TABLE ng_download_ftp_files (
    id int IDENTITY(1,1) PRIMARY KEY,
    file_name nvarchar(200) NULL,
    file_content ntext NULL,
    input_time datetime NULL DEFAULT getdate()
);

-- used by: [lib] EDIParser.D95BParser (UNB interchange of a COPARN file)
CREATE TABLE ng_download_ftp_EDI_Interchange (
    ID int IDENTITY(1,1) PRIMARY KEY,
    SenderCode nvarchar(100) NULL,
    RecipientCode nvarchar(100) NULL,
    CreateDateTime nvarchar(50) NULL,
    ControlReference nvarchar(100) NULL,
    FileName nvarchar(200) NULL,
    download_file_id nvarchar(50) NULL
);

-- used by: [lib] EDIParser.D95BParser (one row per UNH message)
CREATE TABLE ng_download_ftp_EDI_Message (
    ID int IDENTITY(1,1) PRIMARY KEY,
    download_file_id nvarchar(50) NULL,
    InterchangeID int NULL,
    MessageType nvarchar(20) NULL,
    MessageReference nvarchar(100) NULL,
    FunctionCode nvarchar(50) NULL,
    Status nvarchar(50) NULL,
    docType nvarchar(10) NULL,
    BookingNote nvarchar(100) NULL,
    ShipName nvarchar(200) NULL,
    VoyageNo nvarchar(50) NULL,
    CarrierCode nvarchar(50) NULL,
    VesselCode nvarchar(50) NULL,
    LoadPortCode nvarchar(50) NULL,
    DischargePortCode nvarchar(50) NULL,
    FinalPortCode nvarchar(50) NULL,
    DeliveryPlaceCode nvarchar(50) NULL,
    ETD datetime NULL,
    ETA datetime NULL,
    ExpiryDate datetime NULL,
    GoodsDescription nvarchar(500) NULL
);

-- used by: [lib] EDIParser.D95BParser (every segment of a message)
CREATE TABLE ng_download_ftp_EDI_Segment (
    ID int IDENTITY(1,1) PRIMARY KEY,
    download_file_id nvarchar(50) NULL,
    InterchangeID int NULL,
    MessageID int NULL,
    SegmentCode nvarchar(10) NULL,
    Element1 nvarchar(200) NULL,
    Element2 nvarchar(200) NULL,
    Element3 nvarchar(200) NULL,
    Element4 nvarchar(200) NULL,
    Element5 nvarchar(200) NULL,
    Element6 nvarchar(200) NULL,
    Element7 nvarchar(200) NULL,
    Element8 nvarchar(200) NULL,
    Element9 nvarchar(200) NULL,
    Element10 nvarchar(200) NULL,
    FullText nvarchar(1000) NULL,
    SegmentOrder int NULL
);

-- used by: [lib] EDIParser.D95BParser (EQD equipment segments)
CREATE TABLE ng_download_ftp_EDI_Container (
    ID int IDENTITY(1,1) PRIMARY KEY,
    download_file_id nvarchar(50) NULL,
    InterchangeID int NULL,
    MessageID int NULL,
    ContainerFullInfo nvarchar(200) NULL,
    ContainerType nvarchar(50) NULL,
    SizeType nvarchar(50) NULL,
    Status nvarchar(50) NULL,
    MovementType nvarchar(50) NULL,
    Quantity nvarchar(20) NULL
);

-- used by: [lib] EDIParser.D95BParser (LOC segments)
CREATE TABLE ng_download_ftp_EDI_Location (
    ID int IDENTITY(1,1) PRIMARY KEY,
    download_file_id nvarchar(50) NULL,
    InterchangeID int NULL,
    MessageID int NULL,
    LocationQualifier nvarchar(20) NULL,
    LocationCode nvarchar(50) NULL,
    CodeType nvarchar(50) NULL
);

-- used by: [lib] EDIParser.D95BParser / EIRXMLParser (parse log)
CREATE TABLE ng_download_ftp_EDI_ParseLog (
    ID int IDENTITY(1,1) PRIMARY KEY,
    FileName nvarchar(200) NULL,
    TotalMessages int NULL,
    SuccessCount int NULL,
    ErrorCount int NULL,
    ErrorMessage nvarchar(500) NULL,
    ParseDate datetime NULL,
    Status nvarchar(20) NULL,
    ErrorDetail ntext NULL
);

-- used by: [lib] EDIParser.EIRXMLParser (Header of an EIR XML file)
CREATE TABLE ng_download_ftp_EDI_EIR_Header (
    ID int IDENTITY(1,1) PRIMARY KEY,
    download_file_id nvarchar(50) NULL,
    MsgType nvarchar(50) NULL,
    SenderID nvarchar(100) NULL,
    ReceiverID nvarchar(100) NULL,
    ReceiverType nvarchar(50) NULL,
    BatchID nvarchar(100) NULL,
    OfficeID nvarchar(100) NULL,
    FileName nvarchar(200) NULL,
    ParseDate datetime NULL
);

-- used by: [lib] EDIParser.EIRXMLParser (one row per Body/eirList/edieirs)
CREATE TABLE ng_download_ftp_EDI_EIR_Detail (
    ID int IDENTITY(1,1) PRIMARY KEY,
    download_file_id nvarchar(50) NULL,
    HeaderID int NULL,
    EirUuid nvarchar(100) NULL,
    EirNO nvarchar(100) NULL,
    Region nvarchar(100) NULL,
    Office nvarchar(100) NULL,
    Facility nvarchar(100) NULL,
    Service nvarchar(100) NULL,
    Voyage nvarchar(100) NULL,
    Vessel nvarchar(100) NULL,
    Direction nvarchar(50) NULL,
    CntrNo nvarchar(50) NULL,
    CheckDigit nvarchar(10) NULL,
    SizeType nvarchar(50) NULL,
    DocType nvarchar(50) NULL,
    DocRef nvarchar(100) NULL,
    Status nvarchar(50) NULL,
    Carrier nvarchar(100) NULL,
    ResPartyType nvarchar(50) NULL,
    ResPartyCode nvarchar(100) NULL,
    ResPartyName nvarchar(200) NULL,
    Creator nvarchar(100) NULL,
    CreatDt datetime NULL,
    SealNo nvarchar(100) NULL,
    IsSoc bit NULL,
    CargoNature nvarchar(100) NULL,
    Temperature decimal(18,2) NULL,
    TemperatureUnit nvarchar(20) NULL,
    Operator nvarchar(100) NULL,
    GateInPurpose nvarchar(100) NULL,
    GateOutPurpose nvarchar(100) NULL,
    PickUpFacility nvarchar(100) NULL,
    ReturnFacility nvarchar(100) NULL,
    Por nvarchar(50) NULL,
    Pol nvarchar(50) NULL,
    Fnd nvarchar(50) NULL,
    Pod nvarchar(50) NULL,
    CommodityDesc nvarchar(500) NULL,
    TransferType nvarchar(50) NULL,
    CutOff datetime NULL,
    Notes nvarchar(500) NULL,
    Weight decimal(18,3) NULL,
    RequestId nvarchar(100) NULL,
    SenderCde nvarchar(100) NULL,
    EdiMsgType nvarchar(50) NULL,
    EdiType nvarchar(50) NULL,
    EdiActionType nvarchar(50) NULL,
    AgentCde nvarchar(100) NULL,
    VslNme nvarchar(200) NULL,
    HkRoute nvarchar(100) NULL,
    CreatedDate datetime NULL
);

-- used by: [desk] poll (nt_workflowaudit), index_newmsg, main_newmsg, main_mydesk: workflow forms
CREATE TABLE mis_workflow_forms_list (
    id int IDENTITY(1,1) PRIMARY KEY,
    flow_order_id nvarchar(50) NULL,
    flow_innerid nvarchar(50) NULL,
    templet_innerid nvarchar(50) NULL,
    flow_list_innerid nvarchar(50) NULL,
    flowid nvarchar(50) NULL,
    subject nvarchar(500) NULL,
    remark ntext NULL,
    inputor nvarchar(50) NULL,
    input_username nvarchar(50) NULL,
    input_time datetime NULL DEFAULT getdate(),
    current_auditor nvarchar(500) NULL,
    apply_state int NULL DEFAULT 0,
    flow_simulation int NULL DEFAULT 0
);

-- used by: [desk] poll (nt_workflowaudit), index_newmsg, main_newmsg: workflow audit steps
CREATE TABLE mis_workflow_step (
    id int IDENTITY(1,1) PRIMARY KEY,
    flow_order_id nvarchar(50) NULL,
    audit_username nvarchar(500) NULL,
    audit_state int NULL DEFAULT 0,
    next_alert_time datetime NULL
);

-- used by: [desk] poll (nt_zhengshu): staff certificates
CREATE TABLE hr_emp_credential_inf (
    id int IDENTITY(1,1) PRIMARY KEY,
    advance_notice_day int NULL DEFAULT 0,
    credential_begin_time datetime NULL,
    credential_end_time datetime NULL
);

-- used by: [desk] poll (nt_car_nianshen/baoxian/baoyang): vehicles
CREATE TABLE equipment (
    id int IDENTITY(1,1) PRIMARY KEY,
    advance_notice_day int NULL DEFAULT 0,
    annual_time datetime NULL,
    tci_time datetime NULL,
    vci_time datetime NULL
);

-- used by: [desk] poll (nt_car_arrange), index_newmsg, main_newmsg, main_mydesk: car bookings
CREATE TABLE booking (
    ID int IDENTITY(1,1) PRIMARY KEY,
    username nvarchar(50) NULL,
    equipment nvarchar(100) NULL,
    starttime datetime NULL,
    delable int NULL DEFAULT 0,
    auditing int NULL DEFAULT 0,
    confirmed int NULL DEFAULT 0
);

-- used by: [desk] poll (nt_res_arrange), main_mydesk: resource bookings
CREATE TABLE mis_source_booking (
    id int IDENTITY(1,1) PRIMARY KEY,
    username nvarchar(50) NULL,
    starttime datetime NULL,
    delable int NULL DEFAULT 0,
    auditing int NULL DEFAULT 0,
    confirmed int NULL DEFAULT 0
);

-- used by: [desk] poll (nt_outorder): outside documents to collect
CREATE TABLE mis_print_out_order_inf (
    id int IDENTITY(1,1) PRIMARY KEY,
    receiver nvarchar(50) NULL,
    status int NULL DEFAULT 0,
    order_from nvarchar(100) NULL
);

-- used by: [desk] poll (nt_todayovertrue), index_newmsg, main_newmsg, main_mydesk: improvement proposals (popedom_* columns: [notice] get_news_messages_count/get_unread_notice_num counts)
CREATE TABLE overtrue_improving (
    id int IDENTITY(1,1) PRIMARY KEY,
    title nvarchar(500) NULL,
    sort nvarchar(100) NULL,
    popedom ntext NULL,
    popedom_dept_only ntext NULL,
    popedom_dept_like ntext NULL,
    popedom_level_only ntext NULL,
    popedom_level_like ntext NULL,
    popedom_position_only ntext NULL,
    popedom_position_like ntext NULL,
    popedom_user ntext NULL,
    inputor_username nvarchar(50) NULL,
    tracker_email nvarchar(500) NULL,
    readuserid ntext NULL,
    execute_result nvarchar(50) NULL,
    delable int NULL DEFAULT 0,
    input_time datetime NULL DEFAULT getdate(),
    update_time datetime NULL DEFAULT getdate()
);

-- used by: [desk] poll (nt_contract): contracts
CREATE TABLE mis_contract (
    id int IDENTITY(1,1) PRIMARY KEY,
    advance_alert_date datetime NULL,
    invalid_pop_alert int NULL DEFAULT 0,
    advance_pay_alert_date datetime NULL,
    pay_alert int NULL DEFAULT 0
);

-- used by: [desk] poll (nt_erpdoc): ERP documents to audit
CREATE TABLE scm_audit_file (
    id int IDENTITY(1,1) PRIMARY KEY,
    advance_alert_date datetime NULL,
    invalid_pop_alert int NULL DEFAULT 0
);

-- used by: [desk] poll (nt_workercontract): staff contracts
CREATE TABLE hr_emp_contract_inf (
    id int IDENTITY(1,1) PRIMARY KEY,
    contract_end_time datetime NULL,
    alert_sort int NULL DEFAULT 0
);

-- used by: [desk] poll (nt_workerbirthday): staff main data
CREATE TABLE hr_emp_main_inf_view (
    id int IDENTITY(1,1) PRIMARY KEY,
    dept_all_code nvarchar(100) NULL,
    emp_birth_day datetime NULL,
    alert_sort int NULL DEFAULT 0
);

-- used by: [desk] poll (nt_userinfoaudit): staff self-entered data awaiting audit
CREATE TABLE hr_emp_inf_self (
    id int IDENTITY(1,1) PRIMARY KEY,
    orderstat int NULL DEFAULT 0
);

-- used by: [desk] index_newmsg, main_newmsg, main_mydesk: tutorial articles
CREATE TABLE article_management (
    ID int IDENTITY(1,1) PRIMARY KEY,
    title nvarchar(500) NULL,
    article_sort nvarchar(100) NULL,
    input_time datetime NULL DEFAULT getdate()
);

-- used by: [desk] mb_list_data.ashx: business cards
CREATE TABLE business_card_inf (
    id int IDENTITY(1,1) PRIMARY KEY,
    inputor nvarchar(50) NULL,
    imgurl nvarchar(500) NULL,
    save_module nvarchar(100) NULL,
    input_time datetime NULL DEFAULT getdate(),
    cname nvarchar(100) NULL,
    caddr nvarchar(500) NULL,
    ctel nvarchar(100) NULL,
    cmobile nvarchar(100) NULL,
    ccompany nvarchar(200) NULL,
    cfax nvarchar(100) NULL,
    cposition nvarchar(100) NULL,
    cpostcode nvarchar(50) NULL,
    curl nvarchar(200) NULL
);

-- used by: [desk] poll_ten_seconds.ashx: car numbers to upload
CREATE TABLE ng_car_in_list (
    id int IDENTITY(1,1) PRIMARY KEY,
    car_number nvarchar(50) NULL,
    oa_website nvarchar(200) NULL,
    upload_state int NULL DEFAULT 0,
    upload_time datetime NULL
);

-- used by: [desk] abnormal_order_notice_get(_yf).ashx: HTTP-500 reports to follow up
CREATE TABLE msg_abnormal_follow_up (
    id int IDENTITY(1,1) PRIMARY KEY,
    unique_code nvarchar(100) NULL,
    unique_url nvarchar(1000) NULL,
    follow_up_state int NULL DEFAULT 0,
    input_time datetime NULL DEFAULT getdate()
);

-- used by: [desk] main_mydesk: app menu tiles and who may see them
CREATE TABLE mis_app_menu_sett (
    id int IDENTITY(1,1) PRIMARY KEY,
    item_name_all nvarchar(200) NULL,
    popedom_flag int NULL DEFAULT 0,
    popedom_position ntext NULL,
    popedom_dept ntext NULL,
    popedom_user ntext NULL
);

-- used by: [desk] main_mydesk (merged piece .2): daily report state
CREATE TABLE mis_data_state (
    id int IDENTITY(1,1) PRIMARY KEY,
    kind int NULL DEFAULT 0,
    code nvarchar(50) NULL,
    pat_date nvarchar(20) NULL,
    state int NULL DEFAULT 0
);

-- used by: [desk] main_mydesk (merged piece .2): dispatched tasks
CREATE TABLE mis_app_send (
    xid int IDENTITY(1,1) PRIMARY KEY,
    title nvarchar(500) NULL,
    am_time datetime NULL DEFAULT getdate()
);

-- used by: [desk] main_mydesk (merged piece .2): who a dispatched task goes to
CREATE TABLE mis_work_send (
    id int IDENTITY(1,1) PRIMARY KEY,
    tid int NULL,
    affect_kind int NULL DEFAULT 0,
    affect_code nvarchar(50) NULL,
    end_state int NULL DEFAULT 0,
    enabled int NULL DEFAULT 1
);

-- used by: [lib] OutUserPopedomNameSpace.OutUserPopedom (external users and their roles)
CREATE TABLE out_userinf (
    id int IDENTITY(1,1) PRIMARY KEY,
    username nvarchar(50) NULL,
    name nvarchar(50) NULL,
    password nvarchar(100) NULL,
    role_name nvarchar(50) NULL
);

-- used by: [lib] OutUserPopedom.Get_userpopedom (login token of an external user)
CREATE TABLE out_userinf_temp_code (
    id int IDENTITY(1,1) PRIMARY KEY,
    username nvarchar(50) NULL,
    temp_code nvarchar(100) NULL
);

-- used by: [lib] OutUserPopedom (permission items: S_InterID's parent items Y_InterID)
CREATE TABLE out_popedom_table (
    id int IDENTITY(1,1) PRIMARY KEY,
    S_InterID nvarchar(50) NULL,
    Y_InterID nvarchar(50) NULL,
    description nvarchar(200) NULL
);

-- used by: [lib] OutUserPopedom (level 0-4 per user or role and item)
CREATE TABLE out_popedom_user (
    id int IDENTITY(1,1) PRIMARY KEY,
    username nvarchar(50) NULL,
    role_name nvarchar(50) NULL,
    Y_InterID nvarchar(50) NULL,
    popedom int NULL DEFAULT 0
);

-- used by: [lib] PMSCommon.gate_open (yard gate cameras)
CREATE TABLE ng_car_camera_list (
    id int IDENTITY(1,1) PRIMARY KEY,
    camera_ipaddr nvarchar(50) NULL,
    camera_name nvarchar(100) NULL,
    pass_flag nvarchar(10) NULL DEFAULT '0',
    pass_car_color nvarchar(100) NULL,
    in_out nvarchar(10) NULL
);

-- used by: [lib] PMSCommon.gate_open (trucks let through by date and camera)
CREATE TABLE ng_car_white_list (
    id int IDENTITY(1,1) PRIMARY KEY,
    car_number nvarchar(50) NULL,
    start_time datetime NULL,
    end_time datetime NULL,
    camera_id_array nvarchar(500) NULL
);

-- used by: [lib] PMSCommon.gate_open / allow_open / send_container / send_carid (driver reports)
CREATE TABLE ng_car_driver_report (
    id int IDENTITY(1,1) PRIMARY KEY,
    car_number nvarchar(50) NULL,
    container_code nvarchar(100) NULL,
    is_container_in_yard nvarchar(10) NULL,
    container_type nvarchar(50) NULL,
    trans_type nvarchar(50) NULL,
    report_state nvarchar(10) NULL DEFAULT '0',
    input_time datetime NULL DEFAULT getdate(),
    delivery_id nvarchar(50) NULL,
    delivery_id_2 nvarchar(50) NULL,
    cabinet_img nvarchar(500) NULL
);

-- used by: [lib] PMSCommon.tr_delivery_out / tr_delivery_return / send_container (delivery order lines)
CREATE TABLE ng_tr_delivery_order_detail (
    id int IDENTITY(1,1) PRIMARY KEY,
    sole_id nvarchar(50) NULL,
    delivery_order_id nvarchar(50) NULL,
    sub_business_type nvarchar(50) NULL,
    container_code nvarchar(50) NULL,
    container_code_2 nvarchar(50) NULL,
    container_company nvarchar(100) NULL,
    detail_id_2 nvarchar(50) NULL,
    sub_status nvarchar(10) NULL,
    car_number nvarchar(50) NULL,
    appoint_time datetime NULL,
    size_number nvarchar(50) NULL,
    ht_out nvarchar(10) NULL DEFAULT '0',
    ht_return nvarchar(10) NULL DEFAULT '0'
);

-- used by: [lib] PMSCommon.tr_delivery_out / tr_delivery_return / send_container (orders without a delivery id)
CREATE TABLE ng_tr_delivery_order_forged (
    id int IDENTITY(1,1) PRIMARY KEY,
    car_number nvarchar(50) NULL,
    container_code nvarchar(50) NULL,
    container_code_2 nvarchar(50) NULL,
    sub_status nvarchar(10) NULL,
    appoint_time datetime NULL,
    out_stock_time datetime NULL,
    return_stock_time datetime NULL
);

-- used by: [lib] Save_app_messageNamespace.Save_app_message.Insert_app_message (app inbox)
CREATE TABLE app_message (
    id int IDENTITY(1,1) PRIMARY KEY,
    mould_sort nvarchar(100) NULL,
    mould_sub_sort nvarchar(100) NULL,
    message_id nvarchar(50) NULL,
    message_order_id nvarchar(100) NULL,
    send_name nvarchar(50) NULL,
    creat_time nvarchar(50) NULL,
    content_subject nvarchar(500) NULL,
    username nvarchar(50) NULL,
    info_1 nvarchar(500) NULL,
    info_2 nvarchar(500) NULL,
    info_3 nvarchar(500) NULL,
    info_4 nvarchar(500) NULL,
    info_5 nvarchar(500) NULL,
    info_6 nvarchar(500) NULL,
    info_7 nvarchar(500) NULL,
    info_8 nvarchar(500) NULL,
    info_9 nvarchar(500) NULL,
    read_flag int NULL DEFAULT 0,
    input_time datetime NULL DEFAULT getdate()
);

-- used by: kaoqin_other_user_list(_more): employee records beside userinf
CREATE TABLE hr_emp_inf (
    id int IDENTITY(1,1) PRIMARY KEY,
    userinf_id int NULL
);

-- used by: attendance entry and report: attendance_data_input, attendance_data_look
CREATE TABLE attendance_data_mgn (
    id int IDENTITY(1,1) PRIMARY KEY,
    att_date datetime NULL,
    username nvarchar(50) NULL,
    name nvarchar(50) NULL,
    att_status int NULL DEFAULT 0,
    remark nvarchar(500) NULL,
    input_time datetime NULL DEFAULT getdate(),
    inputor nvarchar(50) NULL,
    userinfid int NULL
);

-- used by: shift schedules: emp_work_arrange, emp_work_arrange_my, emp_work_arrange_print
CREATE TABLE hr_class_arrange (
    id int IDENTITY(1,1) PRIMARY KEY,
    check_date datetime NULL,
    check_typename nvarchar(100) NULL,
    start_time_h1 nvarchar(10) NULL,
    start_time_h2 nvarchar(10) NULL,
    start_time_h3 nvarchar(10) NULL,
    start_time_m1 nvarchar(10) NULL,
    start_time_m2 nvarchar(10) NULL,
    start_time_m3 nvarchar(10) NULL,
    end_time_h1 nvarchar(10) NULL,
    end_time_h2 nvarchar(10) NULL,
    end_time_h3 nvarchar(10) NULL,
    end_time_m1 nvarchar(10) NULL,
    end_time_m2 nvarchar(10) NULL,
    end_time_m3 nvarchar(10) NULL,
    start_time nvarchar(20) NULL,
    end_time nvarchar(20) NULL,
    check_early nvarchar(20) NULL,
    check_delay nvarchar(20) NULL,
    work_day_time nvarchar(20) NULL,
    dept_only nvarchar(4000) NULL,
    dept_only_name nvarchar(4000) NULL,
    dept_like nvarchar(4000) NULL,
    dept_like_name nvarchar(4000) NULL,
    position nvarchar(4000) NULL,
    position_name nvarchar(4000) NULL,
    worker_username nvarchar(4000) NULL,
    worker_name nvarchar(4000) NULL,
    nowork_username nvarchar(4000) NULL,
    nowork_name nvarchar(4000) NULL,
    rest nvarchar(10) NULL,
    attendance_need int NULL DEFAULT 0,
    input_time datetime NULL,
    inputor nvarchar(50) NULL
);

-- used by: attendance time plans (shifts): emp_work_arrange, emp_work_arrange_my, attendance_data_input
CREATE TABLE hr_attendance_time_setting (
    attendance_id int IDENTITY(1,1) PRIMARY KEY,
    attendance_name nvarchar(100) NULL,
    state int NULL DEFAULT 0,
    check_regular int NULL DEFAULT 0,
    attendance_begin_time_h_1 nvarchar(10) NULL,
    attendance_begin_time_m_1 nvarchar(10) NULL,
    attendance_end_time_h_1 nvarchar(10) NULL,
    attendance_end_time_m_1 nvarchar(10) NULL,
    attendance_begin_time_h_2 nvarchar(10) NULL,
    attendance_begin_time_m_2 nvarchar(10) NULL,
    attendance_end_time_h_2 nvarchar(10) NULL,
    attendance_end_time_m_2 nvarchar(10) NULL,
    attendance_begin_time_h_3 nvarchar(10) NULL,
    attendance_begin_time_m_3 nvarchar(10) NULL,
    attendance_end_time_h_3 nvarchar(10) NULL,
    attendance_end_time_m_3 nvarchar(10) NULL,
    attendance_period nvarchar(20) NULL,
    attendance_delay nvarchar(20) NULL,
    work_day_time nvarchar(20) NULL,
    position nvarchar(4000) NULL,
    username nvarchar(4000) NULL,
    rest nvarchar(10) NULL
);

-- used by: emp_work_arrange (save_multi: schedule codes by department)
CREATE TABLE srrt_str (
    id int IDENTITY(1,1) PRIMARY KEY,
    STR_CODE nvarchar(50) NULL,
    str_name nvarchar(100) NULL,
    dhorder int NULL DEFAULT 0
);

-- used by: emp_work_arrange (save_multi: staff by department)
CREATE TABLE Hr_Employees (
    id int IDENTITY(1,1) PRIMARY KEY,
    username nvarchar(50) NULL,
    user_name nvarchar(50) NULL,
    dept_only nvarchar(50) NULL,
    status int NULL DEFAULT 0
);

-- used by: emp_work_arrange (save_multi: setting csid=1 id=301)
CREATE TABLE g_set (
    id int NULL,
    csid int NULL,
    val nvarchar(100) NULL
);

-- used by: other_out_material_stock_order_iframe (warehouse locations)
CREATE TABLE scm_stock_allocation (
    id int IDENTITY(1,1) PRIMARY KEY,
    sid nvarchar(50) NULL,
    name nvarchar(200) NULL,
    all_code nvarchar(100) NULL,
    all_name nvarchar(200) NULL
);

-- used by: other_out_material_stock_order_iframe (stock rolls)
CREATE TABLE scm_product_stock_list (
    id int IDENTITY(1,1) PRIMARY KEY,
    product_code nvarchar(100) NULL,
    product_name nvarchar(200) NULL,
    quantity decimal(18,4) NULL DEFAULT 0,
    produce_time datetime NULL,
    stock_width nvarchar(50) NULL,
    stock_length nvarchar(50) NULL,
    quality_status nvarchar(50) NULL,
    operating_center_inner_id nvarchar(50) NULL,
    batch_no nvarchar(100) NULL,
    roll_no nvarchar(100) NULL,
    split_roll_no nvarchar(100) NULL,
    warehouse_location nvarchar(200) NULL,
    warehouse_inner_id nvarchar(50) NULL,
    enter_warehouse_time datetime NULL,
    stock_weight decimal(18,4) NULL DEFAULT 0,
    soruce nvarchar(100) NULL,
    input_time datetime NULL DEFAULT getdate(),
    inputor nvarchar(50) NULL,
    stock_price decimal(18,8) NULL DEFAULT 0,
    attributes_info nvarchar(500) NULL,
    supplier_code nvarchar(100) NULL,
    supplier_name nvarchar(200) NULL,
    sign_flag nvarchar(10) NULL,
    edit_time datetime NULL,
    editor nvarchar(50) NULL,
    lend_quantity decimal(18,4) NULL DEFAULT 0
);

-- used by: other_out_material_stock_order_iframe (batches locked by customer orders)
CREATE TABLE scm_client_order_contract_list_locked_info (
    id int IDENTITY(1,1) PRIMARY KEY,
    lock_source_order_id nvarchar(50) NULL,
    lock_source_order_sub_id nvarchar(50) NULL,
    product_code nvarchar(100) NULL,
    batch_no nvarchar(100) NULL,
    roll_no nvarchar(100) NULL,
    split_roll_no nvarchar(100) NULL
);

-- used by: other_out_material_stock_order_iframe (item names: quality status and the like)
CREATE TABLE scm_item (
    id int IDENTITY(1,1) PRIMARY KEY,
    inner_id nvarchar(50) NULL,
    c_name nvarchar(200) NULL,
    item_sort nvarchar(100) NULL
);

-- used by: [mail] mail handlers (MIS/email/*.ashx): the company mail server's accounts (hMailServer tables)
CREATE TABLE hm_accounts (
    accountid int IDENTITY(1,1) PRIMARY KEY,
    accountaddress nvarchar(255) NULL,
    accountusername nvarchar(50) NULL,
    accountactive tinyint NULL DEFAULT 1,
    allow_recieve_out_email tinyint NULL DEFAULT 0
);

-- used by: [mail] imap_get_list(_byuser), imap_update_foldername: each account's folders
CREATE TABLE hm_imapfolders (
    folderid int IDENTITY(1,1) PRIMARY KEY,
    folderaccountid int NULL,
    foldername nvarchar(255) NULL,
    folder_decode_name nvarchar(255) NULL
);

-- used by: [mail] imap_get_list(_byuser): a user's mail rules, their criteria and actions
CREATE TABLE hm_rules (
    ruleid int IDENTITY(1,1) PRIMARY KEY,
    ruleaccountid int NULL,
    rulesortorder int NULL DEFAULT 0
);

-- used by: [mail] imap_get_list(_byuser)
CREATE TABLE hm_rule_criterias (
    criteriaid int IDENTITY(1,1) PRIMARY KEY,
    criteriaruleid int NULL,
    criteriapredefinedfield tinyint NULL,
    criteriamatchtype tinyint NULL,
    criteriamatchvalue nvarchar(255) NULL
);

-- used by: [mail] imap_get_list(_byuser)
CREATE TABLE hm_rule_actions (
    actionid int IDENTITY(1,1) PRIMARY KEY,
    actionruleid int NULL,
    actiontype tinyint NULL,
    actionimapfolder nvarchar(255) NULL,
    actionto nvarchar(255) NULL
);

-- used by: [mail] imap_get_list(_byuser) (headers filed from outside mailboxes), email_content_show, email_del
CREATE TABLE hm_messages (
    messageid bigint IDENTITY(1,1) PRIMARY KEY,
    messageaccountid int NULL,
    messagefolderid int NULL,
    messagefilename nvarchar(255) NULL,
    messagetype tinyint NULL,
    messagefrom nvarchar(255) NULL,
    messagesize bigint NULL,
    messagecurnooftries int NULL,
    messagenexttrytime datetime NULL,
    messageflags tinyint NULL,
    messagecreatetime datetime NULL,
    messagelocked tinyint NULL,
    messageuid nvarchar(50) NULL,
    update_Message int NULL,
    Message_Subject nvarchar(500) NULL,
    Message_From nvarchar(255) NULL,
    receiver_to ntext NULL,
    receiver_cc ntext NULL,
    Message_content ntext NULL,
    is_html int NULL,
    Attachments int NULL,
    cs_remark nvarchar(500) NULL,
    email_code nvarchar(100) NULL,
    rec_times int NULL,
    return_mail_c_flow_id nvarchar(50) NULL,
    return_mail_address nvarchar(255) NULL,
    return_mail_status int NULL,
    total_clickmail_times int NULL,
    cCompany nvarchar(200) NULL,
    client_flow_id nvarchar(50) NULL,
    email_template_name nvarchar(200) NULL,
    receiver_to_name ntext NULL,
    attached_folder nvarchar(500) NULL,
    attached_name ntext NULL,
    cs_email_flag int NULL,
    imap_flag int NULL,
    imap_email_addr nvarchar(255) NULL,
    imapsmtp_settid nvarchar(50) NULL,
    imap_att_visitcode_list ntext NULL,
    zhuanfa_username nvarchar(50) NULL
);

-- used by: [mail] users' outside IMAP/POP/SMTP mailboxes (client_get_outemail_setting_inf, imap_get_list*, email_del, server_link_check)
CREATE TABLE hm_outemail_setting (
    id int IDENTITY(1,1) PRIMARY KEY,
    inputor nvarchar(50) NULL,
    is_cmp_emlacc tinyint NULL DEFAULT 0,
    enable tinyint NULL DEFAULT 1,
    connect_failed_inf nvarchar(1000) NULL,
    addr_imap nvarchar(255) NULL,
    port_imap int NULL,
    addr_smtp nvarchar(255) NULL,
    port_smtp int NULL,
    email_username nvarchar(255) NULL,
    email_pwd nvarchar(500) NULL,
    ssl tinyint NULL DEFAULT 0,
    pop_connect tinyint NULL DEFAULT 0,
    last_update_uid int NULL,
    last_update_uidlist ntext NULL,
    last_update_time datetime NULL
);

-- used by: [mail] email_sendmsg (queue of notices to hand on as internal messages)
CREATE TABLE hm_sms_push_list (
    id int IDENTITY(1,1) PRIMARY KEY,
    msg_title nvarchar(500) NULL,
    msg_content ntext NULL,
    rec_username_list ntext NULL
);

-- used by: [mail] MIS/hr/salary_excel_save.ashx: which template field sits in which Excel column
CREATE TABLE hr_salary_template_field (
    id int IDENTITY(1,1) PRIMARY KEY,
    template_code nvarchar(50) NULL,
    field_id nvarchar(50) NULL,
    colindex nvarchar(10) NULL
);

-- used by: [mail] salary_excel_save: one row per employee and month
CREATE TABLE hr_salary_detail (
    id int IDENTITY(1,1) PRIMARY KEY,
    user_dept nvarchar(100) NULL,
    user_code nvarchar(50) NULL,
    user_name nvarchar(50) NULL,
    s_year int NULL,
    s_month int NULL,
    s_time datetime NULL,
    template_code nvarchar(50) NULL,
    import_code nvarchar(50) NULL,
    cur_step int NULL,
    cur_auditor nvarchar(200) NULL,
    cur_auditps nvarchar(200) NULL,
    rowpkey nvarchar(50) NULL,
    remark nvarchar(500) NULL,
    input_time datetime NULL,
    input_name nvarchar(50) NULL,
    inputor nvarchar(50) NULL
);

-- used by: [mail] salary_excel_save: the value of each field of each row
CREATE TABLE hr_salary_template_fieldvalue (
    id int IDENTITY(1,1) PRIMARY KEY,
    import_code nvarchar(50) NULL,
    template_code nvarchar(50) NULL,
    rowpkey nvarchar(50) NULL,
    field_id nvarchar(50) NULL,
    field_value nvarchar(500) NULL,
    s_year nvarchar(10) NULL,
    s_month nvarchar(10) NULL
);

-- used by: [mail] salary_excel_save: the auditors of each audit step
CREATE TABLE hr_salary_audit_sett (
    id int IDENTITY(1,1) PRIMARY KEY,
    audit_step int NULL,
    audit_username nvarchar(200) NULL,
    audit_pscode nvarchar(200) NULL
);

-- used by: [lib] ErpStockRunningNameSpace.ErpStockRunning, ErpReloadStock (stock totals per operating center and product)
CREATE TABLE scm_product_stock (
    id int IDENTITY(1,1) PRIMARY KEY,
    operating_center_inner_id nvarchar(50) NULL,
    product_code nvarchar(100) NULL,
    product_name nvarchar(200) NULL,
    able_quantity decimal(18,8) NULL DEFAULT 0,
    sum_quantity decimal(18,8) NULL DEFAULT 0,
    out_quantity decimal(18,8) NULL DEFAULT 0,
    into_quantity decimal(18,8) NULL DEFAULT 0,
    delivery_order_quantity decimal(18,8) NULL DEFAULT 0,
    input_time datetime NULL DEFAULT getdate(),
    inputor nvarchar(50) NULL,
    edit_time datetime NULL,
    editor nvarchar(50) NULL
);

-- used by: [lib] ErpStockRunning (stock ledger: one row per movement)
CREATE TABLE scm_product_running_list (
    id int IDENTITY(1,1) PRIMARY KEY,
    operating_center_inner_id nvarchar(50) NULL,
    warehouse_inner_id nvarchar(50) NULL,
    order_type nvarchar(100) NULL,
    database_table nvarchar(100) NULL,
    order_code nvarchar(100) NULL,
    order_sub_id nvarchar(100) NULL,
    batch_no nvarchar(100) NULL,
    product_code nvarchar(100) NULL,
    running_type nvarchar(10) NULL,
    quantity decimal(18,8) NULL DEFAULT 0,
    running_time datetime NULL,
    operator nvarchar(50) NULL,
    operator_name nvarchar(50) NULL,
    begin_quantity decimal(18,8) NULL DEFAULT 0,
    end_quantity decimal(18,8) NULL DEFAULT 0,
    running_width nvarchar(50) NULL,
    running_length nvarchar(50) NULL,
    quality_status nvarchar(50) NULL,
    roll_no nvarchar(100) NULL,
    split_roll_no nvarchar(100) NULL,
    begin_moving_weighted_average_price decimal(18,8) NULL DEFAULT 0,
    moving_weighted_average_price decimal(18,8) NULL DEFAULT 0,
    end_moving_weighted_average_price decimal(18,8) NULL DEFAULT 0,
    order_sn nvarchar(100) NULL,
    row_sn nvarchar(100) NULL,
    running_remark nvarchar(255) NULL,
    in_price decimal(18,8) NULL DEFAULT 0,
    out_price decimal(18,8) NULL DEFAULT 0,
    produce_time datetime NULL,
    running_weight decimal(18,4) NULL DEFAULT 0,
    sign_flag nvarchar(10) NULL,
    attributes_info nvarchar(500) NULL,
    supplier nvarchar(200) NULL
);

-- used by: [lib] ErpReloadStockNameSpace.ErpReloadStock (purchase orders)
CREATE TABLE scm_purchase_order (
    id int IDENTITY(1,1) PRIMARY KEY,
    order_id nvarchar(50) NULL,
    orderstat int NULL DEFAULT 0,
    input_time datetime NULL DEFAULT getdate()
);

-- used by: [lib] ErpReloadStock (purchase order lines)
CREATE TABLE scm_purchase_order_list (
    id int IDENTITY(1,1) PRIMARY KEY,
    order_ID nvarchar(50) NULL,
    product_code nvarchar(100) NULL,
    operating_center_inner_id nvarchar(50) NULL,
    order_quantity decimal(18,8) NULL DEFAULT 0,
    delete_order_quantity decimal(18,8) NULL DEFAULT 0,
    into_stock_quantity decimal(18,8) NULL DEFAULT 0,
    real_into_stock_quantity decimal(18,8) NULL DEFAULT 0,
    into_stock_quantity_weight decimal(18,8) NULL DEFAULT 0,
    return_order_quantity decimal(18,8) NULL DEFAULT 0,
    delivery_order_quantity decimal(18,8) NULL DEFAULT 0,
    orderstat int NULL DEFAULT 0,
    into_stock_order_ID nvarchar(200) NULL,
    into_stock_time datetime NULL,
    edit_time datetime NULL,
    editor nvarchar(50) NULL
);

-- used by: [lib] ErpReloadStock (production plans)
CREATE TABLE scm_produce_plan_order (
    id int IDENTITY(1,1) PRIMARY KEY,
    order_id nvarchar(50) NULL
);

-- used by: [lib] ErpReloadStock (production plan lines)
CREATE TABLE scm_produce_plan_order_list (
    id int IDENTITY(1,1) PRIMARY KEY,
    order_ID nvarchar(50) NULL,
    product_code nvarchar(100) NULL,
    order_quantity decimal(18,8) NULL DEFAULT 0,
    delete_order_quantity decimal(18,8) NULL DEFAULT 0,
    into_stock_quantity decimal(18,8) NULL DEFAULT 0,
    orderstat int NULL DEFAULT 0
);

-- used by: [lib] ErpReloadStock (outsourced processing orders)
CREATE TABLE scm_consigned_processing (
    id int IDENTITY(1,1) PRIMARY KEY,
    order_id nvarchar(50) NULL
);

-- used by: [lib] ErpReloadStock (outsourced processing lines)
CREATE TABLE scm_consigned_processing_list (
    id int IDENTITY(1,1) PRIMARY KEY,
    order_ID nvarchar(50) NULL,
    product_code nvarchar(100) NULL,
    order_quantity decimal(18,8) NULL DEFAULT 0,
    into_stock_quantity decimal(18,8) NULL DEFAULT 0,
    orderstat int NULL DEFAULT 0
);

-- used by: other_out_material_stock_order_iframe (ErpStockRunning.erp_lable_qrcode_batch_info: KCBQ stock labels of stock rows since split or merged)
CREATE TABLE scm_product_stock_list_id_to_batch_no (
    id int IDENTITY(1,1) PRIMARY KEY,
    product_stock_list_id nvarchar(50) NULL,
    batch_no nvarchar(100) NULL,
    roll_no nvarchar(100) NULL,
    split_roll_no nvarchar(100) NULL
);

-- used by: CheckAppPagesn.check_pagesn_ywt (device id of the "ywt" app's users)
CREATE TABLE userinf_app_ywt (
    id int IDENTITY(1,1) PRIMARY KEY,
    username nvarchar(50) NULL,
    phone_sn nvarchar(200) NULL
);

-- used by: CheckAppPagesn.check_pagesn_rc (device id of the outside users' "rc" app)
CREATE TABLE out_userinf_app_rc (
    id int IDENTITY(1,1) PRIMARY KEY,
    username nvarchar(50) NULL,
    phone_sn nvarchar(200) NULL
);

-- used by: [lib] ErpReloadStock.erp_reload_stock_out_quantity / erp_reload_stock_delivery_order_quantity (client order headers)
CREATE TABLE scm_client_order_contract (
    id int IDENTITY(1,1) PRIMARY KEY,
    contract_id nvarchar(50) NULL
);

-- used by: [lib] ErpReloadStock.erp_reload_stock_out_quantity / erp_reload_stock_delivery_order_quantity (client order lines)
CREATE TABLE scm_client_order_contract_list (
    id int IDENTITY(1,1) PRIMARY KEY,
    contract_id nvarchar(50) NULL,
    product_code nvarchar(100) NULL,
    operating_center_inner_id nvarchar(50) NULL,
    order_quantity decimal(18,8) NULL DEFAULT 0,
    finished_order_quantity decimal(18,8) NULL DEFAULT 0,
    delete_order_quantity decimal(18,8) NULL DEFAULT 0,
    return_order_quantity decimal(18,8) NULL DEFAULT 0,
    delivery_order_quantity decimal(18,8) NULL DEFAULT 0,
    replace_send_product_code nvarchar(100) NULL,
    orderstat tinyint NULL DEFAULT 0
);

-- used by: [lib] ErpReloadStock.erp_reload_stock_delivery_order_quantity (delivery order headers)
CREATE TABLE scm_deliver_goods_order (
    id int IDENTITY(1,1) PRIMARY KEY,
    order_id nvarchar(50) NULL,
    operating_center_inner_id nvarchar(50) NULL,
    send_operating_center_inner_id nvarchar(50) NULL
);

-- used by: [lib] ErpReloadStock.erp_reload_stock_delivery_order_quantity (delivery order lines)
CREATE TABLE scm_deliver_goods_order_list (
    id int IDENTITY(1,1) PRIMARY KEY,
    order_id nvarchar(50) NULL,
    product_code nvarchar(100) NULL,
    pre_quantity decimal(18,8) NULL DEFAULT 0,
    contract_sub_id int NULL,
    orderstat tinyint NULL DEFAULT 0,
    sended tinyint NULL DEFAULT 0
);

-- used by: [lib] ErpReloadStock.erp_reload_stock_purchase_order_quantity (material receipts: MR in, TH returns)
CREATE TABLE scm_materiel_into_stock_order (
    id int IDENTITY(1,1) PRIMARY KEY,
    order_id nvarchar(50) NULL,
    orderstat tinyint NULL DEFAULT 0,
    order_sort nvarchar(10) NULL
);

-- used by: [lib] ErpReloadStock.erp_reload_stock_purchase_order_quantity (material receipt lines)
CREATE TABLE scm_materiel_into_stock_order_list (
    id int IDENTITY(1,1) PRIMARY KEY,
    order_id nvarchar(50) NULL,
    purchase_order_sub_id int NULL,
    orderstat tinyint NULL DEFAULT 0,
    receive_quantity decimal(18,8) NULL DEFAULT 0,
    consignment_quantity decimal(18,8) NULL DEFAULT 0,
    return_quantity decimal(18,8) NULL DEFAULT 0,
    delete_quantity decimal(18,8) NULL DEFAULT 0,
    into_stock_weight decimal(18,8) NULL DEFAULT 0
);

-- used by: [lib] ErpStockRunning batch stock-in / stock-out (one row per batch, roll and split roll)
CREATE TABLE scm_product_batch_no_inf (
    id int IDENTITY(1,1) PRIMARY KEY,
    batch_no nvarchar(100) NULL,
    roll_no nvarchar(100) NULL,
    split_roll_no nvarchar(100) NULL,
    product_sort nvarchar(100) NULL,
    product_code nvarchar(100) NULL,
    product_name nvarchar(200) NULL,
    produce_time datetime NULL,
    into_stock_type nvarchar(100) NULL,
    into_stock_order_id nvarchar(100) NULL,
    warehouse_inner_id nvarchar(50) NULL,
    warehouse_location nvarchar(200) NULL,
    enter_warehouse_time datetime NULL,
    producer_supplier_code nvarchar(100) NULL,
    producer_supplier nvarchar(200) NULL,
    reference_price decimal(18,8) NULL DEFAULT 0,
    quantity decimal(18,8) NULL DEFAULT 0,
    quantity_weight decimal(18,8) NULL DEFAULT 0,
    quality_status nvarchar(50) NULL,
    other_remark1 nvarchar(500) NULL,
    out_stock_flag int NULL DEFAULT 0,
    out_stock_quantity decimal(18,8) NULL DEFAULT 0,
    out_stock_quantity_weight decimal(18,8) NULL DEFAULT 0,
    last_out_stock_time datetime NULL,
    last_out_stock_username nvarchar(50) NULL,
    last_out_stock_name nvarchar(50) NULL,
    input_time datetime NULL DEFAULT getdate(),
    inputor nvarchar(50) NULL,
    inputor_name nvarchar(50) NULL,
    edit_time datetime NULL,
    editor nvarchar(50) NULL,
    editor_name nvarchar(50) NULL
);

-- used by: [lib] ErpStockRunning erp_stock_check_fifo / erp_stock_check_sent_list (each user's working copy of the stock rows)
CREATE TABLE scm_product_stock_list_temporary (
    id int NULL,
    batch_no nvarchar(100) NULL,
    product_code nvarchar(100) NULL,
    product_name nvarchar(200) NULL,
    warehouse_location nvarchar(200) NULL,
    warehouse_inner_id nvarchar(50) NULL,
    operating_center_inner_id nvarchar(50) NULL,
    produce_time datetime NULL,
    enter_warehouse_time datetime NULL,
    quality_status nvarchar(50) NULL,
    quantity decimal(18,4) NULL DEFAULT 0,
    lend_quantity decimal(18,4) NULL DEFAULT 0,
    input_time datetime NULL,
    inputor nvarchar(50) NULL,
    stock_width nvarchar(50) NULL,
    stock_length nvarchar(50) NULL,
    roll_no nvarchar(100) NULL,
    split_roll_no nvarchar(100) NULL,
    supplier_code nvarchar(100) NULL,
    supplier_name nvarchar(200) NULL,
    edit_time datetime NULL
);

-- used by: [lib] PMSCommon.update_yard_center_control (yard design cell -> yard row/columns)
CREATE TABLE ng_storage_yard_design_to_yard (
    id int IDENTITY(1,1) PRIMARY KEY,
    design_area_code nvarchar(50) NULL,
    design_row nvarchar(20) NULL,
    design_col nvarchar(20) NULL,
    yard_all_code nvarchar(50) NULL,
    yard_row nvarchar(20) NULL,
    yard_col nvarchar(20) NULL,
    yard_col2 nvarchar(20) NULL,
    yard_col3 nvarchar(20) NULL
);

-- used by: [lib] PMSCommon.update_yard_center_control (yard design: cell type d_3..d_8 = storeys)
CREATE TABLE ng_storage_yard_design (
    id int IDENTITY(1,1) PRIMARY KEY,
    yard_all_code nvarchar(50) NULL,
    row_no nvarchar(20) NULL,
    col_1 nvarchar(20) NULL, col_2 nvarchar(20) NULL, col_3 nvarchar(20) NULL, col_4 nvarchar(20) NULL, col_5 nvarchar(20) NULL,
    col_6 nvarchar(20) NULL, col_7 nvarchar(20) NULL, col_8 nvarchar(20) NULL, col_9 nvarchar(20) NULL, col_10 nvarchar(20) NULL
);

-- used by: [lib] PMSCommon.update_yard_center_control (containers in the yard)
CREATE TABLE ng_yard_stock (
    id int IDENTITY(1,1) PRIMARY KEY,
    y_area_code nvarchar(50) NULL,
    y_column nvarchar(20) NULL,
    y_location nvarchar(20) NULL,
    y_storey nvarchar(20) NULL,
    y_nei_wai nvarchar(10) NULL,
    container_code nvarchar(50) NULL,
    container_type nvarchar(50) NULL,
    size_number nvarchar(50) NULL,
    stock_lock nvarchar(10) NULL
);

-- used by: [lib] PMSCommon.update_yard_center_control (control-centre picture of each design cell)
CREATE TABLE ng_yard_stock_center_control_inf (
    id int IDENTITY(1,1) PRIMARY KEY,
    yard_all_code nvarchar(50) NULL,
    row_no nvarchar(20) NULL,
    col_1 nvarchar(max) NULL, col_2 nvarchar(max) NULL, col_3 nvarchar(max) NULL, col_4 nvarchar(max) NULL, col_5 nvarchar(max) NULL,
    col_6 nvarchar(max) NULL, col_7 nvarchar(max) NULL, col_8 nvarchar(max) NULL, col_9 nvarchar(max) NULL, col_10 nvarchar(max) NULL
);

-- used by: [lib] PMSCommon.update_yard_center_control (history of control-centre cell pictures)
CREATE TABLE ng_yard_stock_center_control_running (
    id int IDENTITY(1,1) PRIMARY KEY,
    yard_all_code nvarchar(50) NULL,
    container_code nvarchar(50) NULL,
    inner_id nvarchar(50) NULL,
    size_number nvarchar(50) NULL,
    container_type nvarchar(50) NULL,
    stock_lock nvarchar(10) NULL,
    y_location nvarchar(20) NULL,
    design_row nvarchar(20) NULL,
    design_col nvarchar(20) NULL,
    design_content nvarchar(max) NULL,
    input_time datetime NULL,
    input_name nvarchar(50) NULL,
    inputor nvarchar(50) NULL
);

-- used by: [lib] ErpStockRunning.get_purchase_max_roll_no / get_purchase_max_split_roll_no (label rows of each order kind)
CREATE TABLE scm_purchase_order_batch_list (id int IDENTITY(1,1) PRIMARY KEY, batch_no nvarchar(100) NULL, roll_no nvarchar(100) NULL, split_roll_no nvarchar(100) NULL);
-- used by: [lib] ErpStockRunning.get_purchase_max_roll_no / get_purchase_max_split_roll_no
CREATE TABLE scm_consigned_processing_list_into_stock_lable (id int IDENTITY(1,1) PRIMARY KEY, batch_no nvarchar(100) NULL, roll_no nvarchar(100) NULL, split_roll_no nvarchar(100) NULL);
-- used by: [lib] ErpStockRunning.get_purchase_max_roll_no / get_purchase_max_split_roll_no
CREATE TABLE scm_other_in_order_batch_list (id int IDENTITY(1,1) PRIMARY KEY, batch_no nvarchar(100) NULL, roll_no nvarchar(100) NULL, split_roll_no nvarchar(100) NULL);
-- used by: [lib] ErpStockRunning.get_purchase_max_roll_no / get_purchase_max_split_roll_no
CREATE TABLE scm_other_return_batch_list (id int IDENTITY(1,1) PRIMARY KEY, batch_no nvarchar(100) NULL, roll_no nvarchar(100) NULL, split_roll_no nvarchar(100) NULL);
-- used by: [lib] ErpStockRunning.get_purchase_max_roll_no / get_purchase_max_split_roll_no
CREATE TABLE scm_produce_order_batch_list (id int IDENTITY(1,1) PRIMARY KEY, batch_no nvarchar(100) NULL, roll_no nvarchar(100) NULL, split_roll_no nvarchar(100) NULL);
-- used by: [lib] ErpStockRunning.get_purchase_max_roll_no / get_purchase_max_split_roll_no (material used by production)
CREATE TABLE scm_produce_order_cp_batch_list (id int IDENTITY(1,1) PRIMARY KEY, materiel_batch_no nvarchar(100) NULL, materiel_roll_no nvarchar(100) NULL, materiel_split_roll_no nvarchar(100) NULL);
-- used by: [lib] ErpStockRunning.get_purchase_max_roll_no / get_purchase_max_split_roll_no
CREATE TABLE scm_produce_plan_order_stock_lable (id int IDENTITY(1,1) PRIMARY KEY, batch_no nvarchar(100) NULL, roll_no nvarchar(100) NULL, split_roll_no nvarchar(100) NULL);
-- used by: [lib] ErpStockRunning.get_purchase_max_roll_no / get_purchase_max_split_roll_no
CREATE TABLE scm_product_split_direct_in_batch_list (id int IDENTITY(1,1) PRIMARY KEY, batch_no nvarchar(100) NULL, roll_no nvarchar(100) NULL, split_roll_no nvarchar(100) NULL);
