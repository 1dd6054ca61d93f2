<!-- Stand-in for the courseware site's launch page, which another part of the product installs. -->
<html>
<head><title>DalraTor Courseware</title></head>
<body>DalraTor Courseware</body>
</html>
