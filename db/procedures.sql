-- Stored procedures the C# calls, for MariaDB in sql_mode=MSSQL.
-- Parameter names equal the names the C# passes; a column is always written with its table alias,
-- because a parameter of the same name would otherwise be read in its place.
DELIMITER //

-- Master lists, in the order MasterRepository reads them: all when Type is empty, else the one named.
CREATE PROCEDURE dbo.SP_GetMasterTables(IN Type VARCHAR(50))
BEGIN
    IF Type = '' OR Type = 'ATS' THEN
        SELECT a."AMT_ASM_ID", a."AMT_DDP_CODE", a."AMT_NAME", a."AMT_DESIGNATION", a."AMT_EMAIL" FROM selvotec."ATS_MSTR_TBL" a ORDER BY a."AMT_ASM_ID";
    END IF;
    IF Type = '' OR Type = 'bank' THEN
        SELECT b.bank_id, b.bank_name FROM dbo.bank_master b ORDER BY b.bank_id;
    END IF;
    IF Type = '' OR Type = 'CAFApplicantStatus' THEN
        SELECT m.code, m.name FROM dbo.master_list m WHERE m.list_type = 'CAFApplicantStatus' ORDER BY m.code;
    END IF;
    IF Type = '' OR Type = 'CAFMasterApplicantStatus' THEN
        SELECT m.code, m.name FROM dbo.master_list m WHERE m.list_type = 'CAFMasterApplicantStatus' ORDER BY m.code;
    END IF;
    IF Type = '' OR Type = 'CAFMasterBusProf' THEN
        SELECT m.code, m.name FROM dbo.master_list m WHERE m.list_type = 'CAFMasterBusProf' ORDER BY m.code;
    END IF;
    IF Type = '' OR Type = 'proof_of_address' THEN
        SELECT m.code, m.name FROM dbo.master_list m WHERE m.list_type = 'proof_of_address' ORDER BY m.code;
    END IF;
    IF Type = '' OR Type = 'proof_of_identity' THEN
        SELECT m.code, m.name FROM dbo.master_list m WHERE m.list_type = 'proof_of_identity' ORDER BY m.code;
    END IF;
    IF Type = '' OR Type = 'source_of_income' THEN
        SELECT m.code, m.name FROM dbo.master_list m WHERE m.list_type = 'source_of_income' ORDER BY m.code;
    END IF;
    IF Type = '' OR Type = 'country' THEN
        SELECT c.short_code, c.country_code, c.country_name FROM dbo.country_master c ORDER BY c.country_name;
    END IF;
    IF Type = '' OR Type = 'country_pan' THEN
        SELECT c.short_code, c.country_code, c.country_name FROM dbo.country_pan_master c ORDER BY c.country_name;
    END IF;
    IF Type = '' OR Type = 'custodian' THEN
        SELECT c.custodian_id, c.custodian_name, c.sebi_reg_no FROM dbo.custodian_master c ORDER BY c.custodian_id;
    END IF;
    IF Type = '' OR Type = 'ddp' THEN
        SELECT d.ddp_id, d.ddp_name, d.ddp_code FROM dbo.ddp_master d ORDER BY d.ddp_id;
    END IF;
    IF Type = '' OR Type = 'FormAStatus' THEN
        SELECT m.code, m.name FROM dbo.master_list m WHERE m.list_type = 'FormAStatus' ORDER BY m.code;
    END IF;
    IF Type = '' OR Type = 'prior_association' THEN
        SELECT m.code, m.name FROM dbo.master_list m WHERE m.list_type = 'prior_association' ORDER BY m.code;
    END IF;
    IF Type = '' OR Type = 'type_of_entity' THEN
        SELECT m.code, m.name FROM dbo.master_list m WHERE m.list_type = 'type_of_entity' ORDER BY m.code;
    END IF;
    IF Type = '' OR Type = 'code_of_business' THEN
        SELECT m.code, m.name FROM dbo.master_list m WHERE m.list_type = 'code_of_business' ORDER BY m.code;
    END IF;
    IF Type = '' OR Type = 'type_of_applicant' THEN
        SELECT m.code, m.name FROM dbo.master_list m WHERE m.list_type = 'type_of_applicant' ORDER BY m.code;
    END IF;
    IF Type = '' OR Type = 'regulatory_authority' THEN
        SELECT m.code, m.name FROM dbo.master_list m WHERE m.list_type = 'regulatory_authority' ORDER BY m.code;
    END IF;
END //

-- Connection context (DBContextDapper sets the signed-in user on each connection)
CREATE PROCEDURE dbo.sp_set_session_context(IN "key" VARCHAR(128), IN "value" VARCHAR(256))
BEGIN
    IF "key" = 'user_id' THEN
        SET @session_user_id = "value";
    END IF;
END //

-- API log
CREATE PROCEDURE dbo.sp_InsertApiLog(IN UserId VARCHAR(50), IN RequestPath VARCHAR(500), IN HttpMethod VARCHAR(10),
    IN QueryString VARCHAR(2000), IN RequestBody LONGTEXT, IN ResponseBody LONGTEXT, IN StatusCode INT, IN ResponseTime BIGINT)
BEGIN
    INSERT INTO dbo.api_log (user_id, request_path, http_method, query_string, request_body, response_body, status_code, response_time)
    VALUES (NULLIF(UserId, ''), RequestPath, HttpMethod, QueryString, RequestBody, ResponseBody, StatusCode, ResponseTime);
END //

-- Registration
CREATE PROCEDURE dbo.SP_RegisterUserCombined(IN Number VARCHAR(30), IN Useras VARCHAR(50), IN EntityName VARCHAR(200),
    IN SpecifyReg VARCHAR(200), IN LeiRegNo VARCHAR(100), IN LeiDetails VARCHAR(500), IN User_Name_FPIAPP VARCHAR(200),
    IN GCName VARCHAR(200), IN GCRegNo VARCHAR(100), IN GCUserName VARCHAR(200), IN Address1 VARCHAR(200),
    IN Address2 VARCHAR(200), IN Address3 VARCHAR(200), IN City VARCHAR(100), IN State VARCHAR(100), IN Pincode VARCHAR(20),
    IN Country VARCHAR(100), IN CountryCode VARCHAR(10), IN AreaCode VARCHAR(10), IN UserName VARCHAR(200),
    IN Password VARCHAR(200), IN NewPassword VARCHAR(200), IN SpecifyOther VARCHAR(200), IN DOB DATETIME)
BEGIN
    IF EXISTS (SELECT 1 FROM dbo.user_registration r WHERE r.email_id = UserName OR r.number = Number)
       OR EXISTS (SELECT 1 FROM dbo.users u WHERE u.email_id = UserName) THEN
        SELECT 'ERROR' AS Status, 'Email or mobile number already registered' AS Message;
    ELSE
        INSERT INTO dbo.user_registration (email_id, number, user_as, entity_name, specify_reg, lei_reg_no, lei_details,
            user_name, gc_name, gc_reg_no, gc_user_name, address_1, address_2, address_3, city, state, pincode, country,
            country_code, area_code, password, new_password, specify_other, dob)
        VALUES (UserName, Number, Useras, EntityName, SpecifyReg, LeiRegNo, LeiDetails, User_Name_FPIAPP, GCName, GCRegNo,
            GCUserName, Address1, Address2, Address3, City, State, Pincode, Country, CountryCode, AreaCode, Password,
            NewPassword, SpecifyOther, DOB);
        SELECT 'SUCCESS' AS Status, 'User registered' AS Message;
    END IF;
END //

CREATE PROCEDURE dbo.SP_GetUserRegistrationIdByEmail(IN EmailId VARCHAR(200), IN IsVerified BIT)
BEGIN
    SELECT r.ur_id FROM dbo.user_registration r
    WHERE r.email_id = EmailId AND r.is_verified = IsVerified ORDER BY r.ur_id DESC LIMIT 1;
END //

CREATE PROCEDURE dbo.SP_GetUserRegistrationByEmail(IN EmailId VARCHAR(200))
BEGIN
    SELECT r.ur_id, r.email_id, r.number, r.user_as, r.entity_name, r.user_name, r.country, r.ddp_id, r.is_verified,
           r.status, r.created_at
    FROM dbo.user_registration r WHERE r.email_id = EmailId ORDER BY r.ur_id DESC LIMIT 1;
END //

CREATE PROCEDURE dbo.SP_SetVerificationFlag(IN UserId INT)
BEGIN
    UPDATE dbo.user_registration r SET r.is_verified = 1 WHERE r.ur_id = UserId;
END //

CREATE PROCEDURE dbo.SP_UpdateDDP(IN UserRegistrationId INT, IN DdpId INT)
BEGIN
    UPDATE dbo.user_registration r SET r.ddp_id = DdpId WHERE r.ur_id = UserRegistrationId;
END //

CREATE PROCEDURE dbo.SP_UpdateUserRegistrationPassword(IN Password VARCHAR(200), IN UserRegistrationId INT)
BEGIN
    UPDATE dbo.user_registration r SET r.new_password = Password WHERE r.ur_id = UserRegistrationId;
END //

-- All registrations when DdpId is NULL, else those of that DDP.
CREATE PROCEDURE dbo.SP_GetAllUserRegistrations(IN DdpId INT)
BEGIN
    SELECT r.ur_id, r.email_id, r.number, r.user_as, r.entity_name, r.user_name, r.country, r.ddp_id, r.is_verified,
           r.status, r.created_at
    FROM dbo.user_registration r WHERE DdpId IS NULL OR r.ddp_id = DdpId ORDER BY r.ur_id;
END //

-- An approved registration becomes an FVCI user who logs in with the password given at registration.
-- AdminDpId 0 is the portal admin; a DDP user may only decide on registrations of its own DDP.
CREATE PROCEDURE dbo.SP_ApproveUserRegistration(IN UrId INT, IN AdminDpId INT)
BEGIN
    DECLARE reg_ddp INT;
    DECLARE reg_status VARCHAR(20);
    SELECT r.ddp_id, r.status INTO reg_ddp, reg_status FROM dbo.user_registration r WHERE r.ur_id = UrId AND r.is_verified = 1;
    IF reg_status IS NULL OR reg_status <> 'PENDING' THEN
        SELECT 'ERROR' AS Status, 'No pending verified registration' AS Message;
    ELSEIF AdminDpId <> 0 AND (reg_ddp IS NULL OR reg_ddp <> AdminDpId) THEN
        SELECT 'UNAUTHORIZED' AS Status, 'Registration belongs to another DDP' AS Message;
    ELSE
        INSERT INTO dbo.users (ur_id, email_id, user_nm, entity_nm, password, new_password, role_id, dp_id)
        SELECT r.ur_id, r.email_id, COALESCE(r.user_name, r.gc_user_name), COALESCE(r.entity_name, r.gc_name),
               r.password, r.new_password, 3, r.ddp_id
        FROM dbo.user_registration r WHERE r.ur_id = UrId;
        UPDATE dbo.user_registration r SET r.status = 'APPROVED', r.decided_by_dp = AdminDpId WHERE r.ur_id = UrId;
        SELECT 'SUCCESS' AS Status, 'User approved' AS Message;
    END IF;
END //

CREATE PROCEDURE dbo.SP_RejectUserRegistration(IN UrId INT, IN AdminDpId INT)
BEGIN
    DECLARE reg_ddp INT;
    DECLARE reg_status VARCHAR(20);
    SELECT r.ddp_id, r.status INTO reg_ddp, reg_status FROM dbo.user_registration r WHERE r.ur_id = UrId;
    IF reg_status IS NULL OR reg_status <> 'PENDING' THEN
        SELECT 'ERROR' AS Status, 'No pending registration' AS Message;
    ELSEIF AdminDpId <> 0 AND (reg_ddp IS NULL OR reg_ddp <> AdminDpId) THEN
        SELECT 'UNAUTHORIZED' AS Status, 'Registration belongs to another DDP' AS Message;
    ELSE
        UPDATE dbo.user_registration r SET r.status = 'REJECTED', r.decided_by_dp = AdminDpId WHERE r.ur_id = UrId;
        SELECT 'SUCCESS' AS Status, 'User rejected' AS Message;
    END IF;
END //

-- OTPs: owned by a registration (UrId) or a user (UserId); otp_dt is the server's local time.
CREATE PROCEDURE dbo.SP_InsertOtp(IN UrId INT, IN UserId INT, IN Otp VARCHAR(10), IN ModuleName VARCHAR(50))
BEGIN
    INSERT INTO dbo.otp (ur_id, user_id, otp_value, module_name, otp_dt) VALUES (NULLIF(UrId, 0), NULLIF(UserId, 0), Otp, ModuleName, NOW());
END //

CREATE PROCEDURE dbo.SP_GetOtpRecord(IN UrId INT, IN UserId INT, IN Otp VARCHAR(10))
BEGIN
    SELECT o.otp_value AS otp, o.otp_dt FROM dbo.otp o
    WHERE o.otp_value = Otp AND o.is_used = 0 AND ((UrId > 0 AND o.ur_id = UrId) OR (UserId > 0 AND o.user_id = UserId))
    ORDER BY o.otp_dt DESC LIMIT 1;
END //

CREATE PROCEDURE dbo.SP_MarkOtpAsUsed(IN UrId INT, IN UserId INT, IN Otp VARCHAR(10))
BEGIN
    UPDATE dbo.otp o SET o.is_used = 1
    WHERE o.otp_value = Otp AND o.is_used = 0 AND ((UrId > 0 AND o.ur_id = UrId) OR (UserId > 0 AND o.user_id = UserId));
END //

-- Users, roles and permissions
CREATE PROCEDURE dbo.SP_GetUserRegistrationId(IN EmailId VARCHAR(200))
BEGIN
    SELECT u.user_id FROM dbo.users u WHERE u.email_id = EmailId;
END //

CREATE PROCEDURE dbo.SP_GetUserByEmail(IN EmailId VARCHAR(200))
BEGIN
    SELECT u.user_id, u.email_id, u.user_nm, u.entity_nm, u.password, u.new_password, u.is_forget_password
    FROM dbo.users u WHERE u.email_id = EmailId;
END //

CREATE PROCEDURE dbo.SP_GetUserProfileById(IN UserId INT)
BEGIN
    SELECT u.user_id, u.email_id, u.user_nm, u.entity_nm, u.role_id, r.role_code, u.dp_id
    FROM dbo.users u JOIN dbo.roles r ON r.role_id = u.role_id WHERE u.user_id = UserId;
END //

-- A password set here is the user's own, so the temporary-password flag is cleared.
CREATE PROCEDURE dbo.SP_UpdatePassword(IN UserId INT, IN Password VARCHAR(200))
BEGIN
    UPDATE dbo.users u SET u.new_password = Password, u.is_forget_password = 0 WHERE u.user_id = UserId;
END //

CREATE PROCEDURE dbo.SP_MarkUserAsForgotPassword(IN UserId INT, IN IsForgotPassword BIT)
BEGIN
    UPDATE dbo.users u SET u.is_forget_password = IsForgotPassword WHERE u.user_id = UserId;
END //

CREATE PROCEDURE dbo.SP_GetUserRole(IN UserId INT)
BEGIN
    SELECT r.role_id, r.role_code FROM dbo.users u JOIN dbo.roles r ON r.role_id = u.role_id WHERE u.user_id = UserId;
END //

CREATE PROCEDURE dbo.SP_GetPermissionsByRoleId(IN RoleId INT)
BEGIN
    SELECT p.permission_code AS PermissionCode FROM dbo.role_permissions rp
    JOIN dbo.permissions p ON p.permission_id = rp.permission_id WHERE rp.role_id = RoleId ORDER BY p.permission_id;
END //

-- Sessions: one active session per user; the stored token must match the presented one.
CREATE PROCEDURE dbo.SP_StoreSession(IN SessionId VARCHAR(36), IN UserId INT, IN Token TEXT, IN ExpiresAt DATETIME)
BEGIN
    INSERT INTO dbo.user_sessions (session_id, user_id, token, expires_at) VALUES (SessionId, UserId, Token, ExpiresAt);
END //

CREATE PROCEDURE dbo.SP_InvalidatePreviousSession(IN UserId INT)
BEGIN
    UPDATE dbo.user_sessions s SET s.is_active = 0 WHERE s.user_id = UserId AND s.is_active = 1;
END //

CREATE PROCEDURE dbo.SP_IsSessionValid(IN UserId INT, IN JwtToken TEXT)
BEGIN
    SELECT COUNT(*) FROM dbo.user_sessions s
    WHERE s.user_id = UserId AND s.token = JwtToken AND s.is_active = 1 AND s.expires_at > UTC_TIMESTAMP();
END //

CREATE PROCEDURE dbo.SP_HasActiveSession(IN UserId INT)
BEGIN
    SELECT COUNT(*) FROM dbo.user_sessions s WHERE s.user_id = UserId AND s.is_active = 1 AND s.expires_at > UTC_TIMESTAMP();
END //

-- Dashboard: the counts, then registrations per country.
CREATE PROCEDURE dbo.SP_GetDashboardData()
BEGIN
    SELECT (SELECT COUNT(*) FROM dbo.user_registration) AS TotalRegistrations,
           (SELECT COUNT(*) FROM dbo.user_registration r WHERE r.status = 'PENDING') AS PendingRegistrations,
           (SELECT COUNT(*) FROM dbo.user_registration r WHERE r.status = 'APPROVED') AS ApprovedRegistrations,
           (SELECT COUNT(*) FROM dbo.users) AS TotalUsers;
    SELECT COALESCE(r.country, '') AS Country, COUNT(*) AS RegistrationCount
    FROM dbo.user_registration r GROUP BY r.country ORDER BY r.country;
END //

DELIMITER ;
