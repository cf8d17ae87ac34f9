<%@ WebHandler Language="C#" Class="netdisk_personal_old_data_move" %>
