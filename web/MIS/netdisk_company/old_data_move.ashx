<%@ WebHandler Language="C#" Class="netdisk_old_data_move2" %>
