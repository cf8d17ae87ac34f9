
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
    hide_login int NULL DEFAULT 0,
    user_pic nvarchar(200) NULL,
    pc_login_ip nvarchar(50) NULL,
    pc_user_ip nvarchar(50) NULL,
    fixed_ip_flag int NULL DEFAULT 0,
    limit_app_login int NULL DEFAULT 0,
    check_regular int NULL DEFAULT 0,
    kaoqin_sort nvarchar(50) NULL,
    timecard_no nvarchar(50) NULL,
    user_order_serial int NULL DEFAULT 0,
    companytel nvarchar(50) NULL,
    sub_companytel nvarchar(50) NULL,
    handset nvarchar(50) NULL,
    sub_handset nvarchar(50) NULL,
    email nvarchar(100) NULL
);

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
    meeting_PC_reader ntext NULL,
    meeting_WEB_reader ntext NULL,
    meeting_APP_reader ntext NULL,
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
    menber_id nvarchar(50) NULL,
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
    N_value int NULL DEFAULT 0,
    D_value datetime NULL,
    M_value ntext NULL,
    info_msg0 nvarchar(500) NULL,
    info_msg1 nvarchar(500) NULL,
    info_msg5 nvarchar(500) NULL,
    info_msg7 nvarchar(500) NULL,
    info_msg8 nvarchar(500) NULL,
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
    info_content_2_bak ntext NULL,
    info_content_3 ntext NULL
);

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

-- used by: chat favourites (016, 043, 199 and the app chat pages)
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
    dept_using int NULL DEFAULT 1,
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
    usering int NULL DEFAULT 1,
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
