<%@ Page Language="C#" %>
<!DOCTYPE html>
<html><head><meta charset="utf-8" /><title>没有权限</title></head><body>您没有访问该页面的权限。</body></html>
