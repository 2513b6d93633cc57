-- 转发平台配置库：AccessvechileService 读的表和一个上海平台（SH）目标的数据。
-- 数字列为 NUMERIC（实体读 decimal?），列名大写同实体属性。
-- OracleConnection 替身在连接串的 Data Source 指向本文件时把它载入内存库；
-- 也可做成 SQLite 库文件：sqlite3 forward.db < forward.sql，再把 Data Source 指向 forward.db。

CREATE TABLE PROTOCOLCONFIGURE (
    PROTOCOLID           VARCHAR(50) PRIMARY KEY,
    PROTOCOLNAME         VARCHAR(100),
    PROTOCOLMODE         VARCHAR(200),   -- 插件 DLL 的文件名（程序目录下）
    PROTOCOLVARTABLENAME VARCHAR(50),    -- 变量表名
    VARMAPPINGTABLENAME  VARCHAR(50),    -- 映射表名
    SERIAL               NUMERIC,
    VER                  NUMERIC,        -- 插件的 Ver
    FLAG                 NUMERIC
);

CREATE TABLE ACCESSINFORMATION (
    ACCESSINFOID       VARCHAR(50) PRIMARY KEY,
    CUSTOMID           VARCHAR(50),
    ACCESSUSER         VARCHAR(50),
    ACCESSUSERPASSWD   VARCHAR(50),
    ACCESSTYPE         NUMERIC,          -- 0x00/0x01/0x10/0x11
    HOSTNAME           VARCHAR(50),      -- 目标平台 IP
    HOSTPORT           NUMERIC,
    TERMINALBASESERIAL NUMERIC,
    SIGNATURE          VARCHAR(200),
    FLAG               NUMERIC,
    PROTOCOLID         VARCHAR(50)
);

CREATE TABLE ACCESSVECHILE (
    VEHICLEID      VARCHAR(50),
    ACCESSINFORID  VARCHAR(50),
    LICENSEPLATE   VARCHAR(50),
    TERMINALCODE   NUMERIC,
    TERMINALSERIAL NUMERIC,
    FLAG           NUMERIC
);

-- 变量表：VALUERANGE 为以 ; 分开的 C# 表达式，依次对 n 求值（CheckerPaser）
CREATE TABLE CONFIGUREVARIABLE (
    VARIABLEID   NUMERIC NOT NULL,
    VARIABLENAME VARCHAR(50),
    VALUERANGE   VARCHAR(200),
    PROTOCOLID   VARCHAR(50),
    SERIALNUMBER NUMERIC
);

-- 映射表：MD5CODE 为终端上报记录的 Md5Code，每个变量一列，值为它在 VariablesData 中的序号（从 1 起）
CREATE TABLE VARMAPPING_SH (
    MAPPING         VARCHAR(1000),
    MD5CODE         VARCHAR(32),
    高压电池电流    NUMERIC,
    电池电量_SOC    NUMERIC,
    剩余能量        NUMERIC,
    电池总电压      NUMERIC,
    单体最高温度    NUMERIC,
    单体最低温度    NUMERIC,
    单体最高电压    NUMERIC,
    单体最低电压    NUMERIC,
    绝缘电阻值      NUMERIC,
    电池均衡激活    NUMERIC,
    液体燃料消耗量  NUMERIC,
    电机控制器温度  NUMERIC
);

INSERT INTO PROTOCOLCONFIGURE VALUES ('SH', '上海平台', 'TorsaLin.Forward.Protocols.SH.dll', 'CONFIGUREVARIABLE', 'VARMAPPING_SH', 1, 0.4, 1);

INSERT INTO ACCESSINFORMATION VALUES ('1', '1', 'sh', 'sh123456', 0, '127.0.0.1', 60001, 1, NULL, 1, 'SH');

INSERT INTO ACCESSVECHILE VALUES ('1', '1', '沪A00001', 8000000, 1, 1);
INSERT INTO ACCESSVECHILE VALUES ('2', '1', '沪A00002', 8000001, 2, 1);
INSERT INTO ACCESSVECHILE VALUES ('3', '1', '沪A00003', 8000002, 3, 1);

INSERT INTO CONFIGUREVARIABLE VALUES (1,  '高压电池电流',   '(n+1000)*10;(n<0||n>20000)?0xFFFF:n', 'SH', 1);
INSERT INTO CONFIGUREVARIABLE VALUES (2,  '电池电量_SOC',   '(n<0||n>100)?0xFF:n',                 'SH', 2);
INSERT INTO CONFIGUREVARIABLE VALUES (3,  '剩余能量',       'n*10;(n<0||n>60000)?0xFFFF:n',        'SH', 3);
INSERT INTO CONFIGUREVARIABLE VALUES (4,  '电池总电压',     'n*10;(n<0||n>10000)?0xFFFF:n',        'SH', 4);
INSERT INTO CONFIGUREVARIABLE VALUES (5,  '单体最高温度',   'n+40;(n<0||n>250)?0xFF:n',            'SH', 5);
INSERT INTO CONFIGUREVARIABLE VALUES (6,  '单体最低温度',   'n+40;(n<0||n>250)?0xFF:n',            'SH', 6);
INSERT INTO CONFIGUREVARIABLE VALUES (7,  '单体最高电压',   'n*1000;(n<0||n>15000)?0xFFFF:n',      'SH', 7);
INSERT INTO CONFIGUREVARIABLE VALUES (8,  '单体最低电压',   'n*1000;(n<0||n>15000)?0xFFFF:n',      'SH', 8);
INSERT INTO CONFIGUREVARIABLE VALUES (9,  '绝缘电阻值',     '(n<0||n>60000)?0xFFFF:n',             'SH', 9);
INSERT INTO CONFIGUREVARIABLE VALUES (10, '电池均衡激活',   '(n==0||n==1)?n:0xFF',                 'SH', 10);
INSERT INTO CONFIGUREVARIABLE VALUES (11, '液体燃料消耗量', 'n*100;(n<0||n>60000)?0xFFFF:n',       'SH', 11);
INSERT INTO CONFIGUREVARIABLE VALUES (12, '电机控制器温度', 'n-40;(n<-40||n>210)?0xFF:n',          'SH', 12);

INSERT INTO VARMAPPING_SH VALUES ('高压电池电流,电池电量_SOC,剩余能量,电池总电压,单体最高温度,单体最低温度,单体最高电压,单体最低电压,绝缘电阻值,电池均衡激活,液体燃料消耗量,电机控制器温度',
    '202cb962ac59075b964b07152d234b70', 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 100);
INSERT INTO VARMAPPING_SH VALUES ('电池总电压,高压电池电流,电池电量_SOC,剩余能量,单体最高电压,单体最低电压,单体最高温度,单体最低温度,绝缘电阻值,电池均衡激活,液体燃料消耗量,电机控制器温度',
    '202cb962ac59075b964b07152d234b71', 21, 22, 23, 20, 26, 27, 24, 25, 28, 29, 30, 101);
INSERT INTO VARMAPPING_SH VALUES ('电机控制器温度,高压电池电流,电池电量_SOC,剩余能量,电池总电压,单体最高温度,单体最低温度,单体最高电压,单体最低电压,绝缘电阻值,电池均衡激活,液体燃料消耗量',
    '202cb962ac59075b964b07152d234b72', 42, 43, 44, 45, 46, 47, 48, 49, 50, 51, 52, 41);
