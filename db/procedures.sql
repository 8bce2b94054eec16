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

-- Procedures of the application form: save (Upsert_*), update (Update_*), read (FVCI28Web_getApplication_sp) and lookups.
DELIMITER //

-- A country code as the JSON object the C# reads into CountryMaster (short_code/name hold the stored code).
CREATE FUNCTION dbo.AppCountry(code VARCHAR(10) CHARACTER SET utf8mb4) RETURNS LONGTEXT CHARACTER SET utf8mb4
BEGIN
    IF code IS NULL THEN RETURN NULL; END IF;
    RETURN COALESCE(
        (SELECT JSON_OBJECT('short_code', code, 'name', code, 'country_code', CONVERT(c.country_code USING utf8mb4), 'country_name', CONVERT(c.country_name USING utf8mb4))
         FROM dbo.country_master c WHERE c.country_code = code OR c.short_code = code ORDER BY c.country_code = code DESC LIMIT 1),
        JSON_OBJECT('short_code', code, 'name', code));
END //

-- A flag stored as text ('True', 'true', '1'...) as the JSON text true/false (read with JSON_EXTRACT(x, '$')).
CREATE FUNCTION dbo.AppFlag(v VARCHAR(10) CHARACTER SET utf8mb4) RETURNS VARCHAR(5) CHARACTER SET utf8mb4
BEGIN
    RETURN CASE WHEN v IS NULL OR v = '' THEN NULL WHEN LOWER(v) IN ('1', 'true', 'yes') THEN 'true' ELSE 'false' END;
END //

-- ---------------------------------------------------------------- main record

-- The permission codes of a user's role (ApplicationController.SaveOrUpdateApplication).
CREATE PROCEDURE dbo.SP_GetUserPermission(IN UserId INT)
BEGIN
    SELECT p.permission_code AS PermissionCode FROM dbo.users u
    JOIN dbo.role_permissions rp ON rp.role_id = u.role_id
    JOIN dbo.permissions p ON p.permission_id = rp.permission_id WHERE u.user_id = UserId ORDER BY p.permission_id;
END //

CREATE PROCEDURE dbo.sp_GetFvciApplicationsByUserId(IN UserId INT)
BEGIN
    SELECT a.ApplicationId FROM Fvci.UserApplication a WHERE a.UserId = UserId ORDER BY a.CreatedAt;
END //

CREATE PROCEDURE dbo.SaveFvciApplication(IN ApplicationId VARCHAR(50), IN UserId INT, IN FvciRegistrationNumber VARCHAR(100),
    IN CreatedAt DATETIME, IN UpdatedAt DATETIME, IN Status VARCHAR(50), OUT GeneratedApplicationId VARCHAR(255))
BEGIN
    IF ApplicationId IS NOT NULL AND EXISTS (SELECT 1 FROM Fvci.UserApplication a WHERE a.ApplicationId = ApplicationId) THEN
        IF NOT EXISTS (SELECT 1 FROM Fvci.UserApplication a WHERE a.ApplicationId = ApplicationId AND a.UserId = UserId) THEN
            SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Application not found for this user';
        END IF;
        UPDATE Fvci.UserApplication a
        SET a.FvciRegistrationNumber = COALESCE(FvciRegistrationNumber, a.FvciRegistrationNumber),
            a.UpdatedAt = COALESCE(UpdatedAt, NOW()),
            a.Status = COALESCE(Status, a.Status)
        WHERE a.ApplicationId = ApplicationId;
        SET GeneratedApplicationId = ApplicationId;
    ELSE
        SET GeneratedApplicationId = COALESCE(ApplicationId, CONCAT('FVCI', UPPER(LEFT(REPLACE(UUID(), '-', ''), 12))));
        INSERT INTO Fvci.UserApplication (ApplicationId, UserId, FvciRegistrationNumber, CreatedAt, UpdatedAt, Status)
        VALUES (GeneratedApplicationId, UserId, FvciRegistrationNumber, COALESCE(CreatedAt, NOW()), COALESCE(UpdatedAt, NOW()),
                COALESCE(Status, 'Draft'));
    END IF;
END //

-- The section writes that follow take the application id alone, so the update of the main record refuses an
-- application that is not the caller's.
CREATE PROCEDURE dbo.UpdateFvciApplication(IN ApplicationId VARCHAR(50), IN UserId INT, IN FvciRegistrationNumber VARCHAR(100),
    IN CreatedAt DATETIME, IN UpdatedAt DATETIME, IN Status VARCHAR(50))
BEGIN
    IF NOT EXISTS (SELECT 1 FROM Fvci.UserApplication a WHERE a.ApplicationId = ApplicationId AND a.UserId = UserId) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Application not found for this user';
    END IF;
    UPDATE Fvci.UserApplication a
    SET a.FvciRegistrationNumber = COALESCE(FvciRegistrationNumber, a.FvciRegistrationNumber),
        a.UpdatedAt = COALESCE(UpdatedAt, NOW()),
        a.Status = COALESCE(Status, a.Status)
    WHERE a.ApplicationId = ApplicationId;
END //

CREATE PROCEDURE dbo.sp_GetCountryByShortCode(IN short_code VARCHAR(10))
BEGIN
    SELECT c.short_code, c.country_name AS name, c.country_code, c.country_name FROM dbo.country_master c WHERE c.short_code = short_code;
END //

CREATE PROCEDURE dbo.sp_GetCountryPanByShortCode(IN short_code VARCHAR(10))
BEGIN
    SELECT c.short_code, c.country_name AS name, c.country_code, c.country_name FROM dbo.country_pan_master c WHERE c.short_code = short_code;
END //

-- ---------------------------------------------------------------- eKYC

CREATE PROCEDURE dbo.Upsert_Ekyc(IN ApplicationId VARCHAR(50), IN Name VARCHAR(300), IN DateOfIncorporation DATETIME,
    IN DateOfCommencement DATETIME, IN PlaceOfIncorporation VARCHAR(200), IN CountryOfIncorporation VARCHAR(10),
    IN CountryCodeOfIncorporation VARCHAR(10), IN LegalForm VARCHAR(300), IN LEI VARCHAR(50), IN SameAsAbove BOOLEAN,
    IN CommunicationAddress VARCHAR(50), IN UltimateBeneficialOwner VARCHAR(10), IN UltimateBeneficialOwnerHolding VARCHAR(50),
    IN BeneficialOwnership VARCHAR(10), IN ProofOfIdentity VARCHAR(200), IN ProofOfAddress VARCHAR(200), IN "Date" DATETIME,
    IN TypeOfEntity VARCHAR(20), IN SelectedCity VARCHAR(100), IN PoliticallyExposed VARCHAR(10), IN RelatedToPoliticallyExposed VARCHAR(10))
BEGIN
    INSERT INTO dbo.AppEkyc (ApplicationId, Name, DateOfIncorporation, DateOfCommencement, PlaceOfIncorporation, CountryOfIncorporation,
        CountryCodeOfIncorporation, LegalForm, LEI, SameAsAbove, CommunicationAddress, UltimateBeneficialOwner, UltimateBeneficialOwnerHolding,
        BeneficialOwnership, ProofOfIdentity, ProofOfAddress, "Date", TypeOfEntity, SelectedCity, PoliticallyExposed, RelatedToPoliticallyExposed)
    VALUES (ApplicationId, Name, DateOfIncorporation, DateOfCommencement, PlaceOfIncorporation, CountryOfIncorporation,
        CountryCodeOfIncorporation, LegalForm, LEI, SameAsAbove, CommunicationAddress, UltimateBeneficialOwner, UltimateBeneficialOwnerHolding,
        BeneficialOwnership, ProofOfIdentity, ProofOfAddress, "Date", TypeOfEntity, SelectedCity, PoliticallyExposed, RelatedToPoliticallyExposed)
    ON DUPLICATE KEY UPDATE Name = VALUES(Name), DateOfIncorporation = VALUES(DateOfIncorporation),
        DateOfCommencement = VALUES(DateOfCommencement), PlaceOfIncorporation = VALUES(PlaceOfIncorporation),
        CountryOfIncorporation = VALUES(CountryOfIncorporation), CountryCodeOfIncorporation = VALUES(CountryCodeOfIncorporation),
        LegalForm = VALUES(LegalForm), LEI = VALUES(LEI), SameAsAbove = VALUES(SameAsAbove), CommunicationAddress = VALUES(CommunicationAddress),
        UltimateBeneficialOwner = VALUES(UltimateBeneficialOwner), UltimateBeneficialOwnerHolding = VALUES(UltimateBeneficialOwnerHolding),
        BeneficialOwnership = VALUES(BeneficialOwnership), ProofOfIdentity = VALUES(ProofOfIdentity), ProofOfAddress = VALUES(ProofOfAddress),
        "Date" = VALUES("Date"), TypeOfEntity = VALUES(TypeOfEntity), SelectedCity = VALUES(SelectedCity),
        PoliticallyExposed = VALUES(PoliticallyExposed), RelatedToPoliticallyExposed = VALUES(RelatedToPoliticallyExposed);
END //

CREATE PROCEDURE dbo.Update_Ekyc(IN ApplicationId VARCHAR(50), IN Name VARCHAR(300), IN DateOfIncorporation DATETIME,
    IN DateOfCommencement DATETIME, IN PlaceOfIncorporation VARCHAR(200), IN CountryOfIncorporation VARCHAR(10),
    IN CountryCodeOfIncorporation VARCHAR(10), IN LegalForm VARCHAR(300), IN LEI VARCHAR(50), IN SameAsAbove BOOLEAN,
    IN CommunicationAddress VARCHAR(50), IN UltimateBeneficialOwner VARCHAR(10), IN UltimateBeneficialOwnerHolding VARCHAR(50),
    IN BeneficialOwnership VARCHAR(10), IN ProofOfIdentity VARCHAR(200), IN ProofOfAddress VARCHAR(200), IN "Date" DATETIME,
    IN TypeOfEntity VARCHAR(20), IN SelectedCity VARCHAR(100), IN PoliticallyExposed VARCHAR(10), IN RelatedToPoliticallyExposed VARCHAR(10))
BEGIN
    CALL dbo.Upsert_Ekyc(ApplicationId, Name, DateOfIncorporation, DateOfCommencement, PlaceOfIncorporation, CountryOfIncorporation,
        CountryCodeOfIncorporation, LegalForm, LEI, SameAsAbove, CommunicationAddress, UltimateBeneficialOwner, UltimateBeneficialOwnerHolding,
        BeneficialOwnership, ProofOfIdentity, ProofOfAddress, "Date", TypeOfEntity, SelectedCity, PoliticallyExposed, RelatedToPoliticallyExposed);
END //

-- One row per TRC number.
CREATE PROCEDURE dbo.Upsert_TaxResidency(IN ApplicationId VARCHAR(50), IN TrcNo VARCHAR(100), IN Country VARCHAR(10))
BEGIN
    IF EXISTS (SELECT 1 FROM dbo.AppTaxResidency t WHERE t.ApplicationId = ApplicationId AND t.TrcNo <=> TrcNo) THEN
        UPDATE dbo.AppTaxResidency t SET t.Country = Country WHERE t.ApplicationId = ApplicationId AND t.TrcNo <=> TrcNo;
    ELSE
        INSERT INTO dbo.AppTaxResidency (ApplicationId, TrcNo, Country) VALUES (ApplicationId, TrcNo, Country);
    END IF;
END //

CREATE PROCEDURE dbo.Update_TaxResidency(IN ApplicationId VARCHAR(50), IN TRCNo VARCHAR(100), IN Country VARCHAR(10))
BEGIN
    CALL dbo.Upsert_TaxResidency(ApplicationId, TRCNo, Country);
END //

CREATE PROCEDURE dbo.Upsert_ApplicantOtherName(IN ApplicationId VARCHAR(50), IN OtherNameRadio BOOLEAN, IN OtherNameField VARCHAR(300))
BEGIN
    INSERT INTO dbo.AppApplicantOtherName (ApplicationId, OtherNameRadio, OtherNameField) VALUES (ApplicationId, OtherNameRadio, OtherNameField)
    ON DUPLICATE KEY UPDATE OtherNameRadio = VALUES(OtherNameRadio), OtherNameField = VALUES(OtherNameField);
END //

CREATE PROCEDURE dbo.Update_ApplicantOtherName(IN ApplicationId VARCHAR(50), IN OtherNameRadio BOOLEAN, IN OtherNameField VARCHAR(300))
BEGIN
    CALL dbo.Upsert_ApplicantOtherName(ApplicationId, OtherNameRadio, OtherNameField);
END //

-- ---------------------------------------------------------------- one row per application (save and update)

CREATE PROCEDURE dbo.Upsert_RegisteredOffice(IN ApplicationId VARCHAR(50), IN RegisteredFlatNum VARCHAR(500), IN RegisteredBuildingName VARCHAR(500), IN RegisteredCountryName VARCHAR(10), IN RegisteredRoadName VARCHAR(500), IN RegisteredAreaName VARCHAR(500), IN RegisteredTownName VARCHAR(500), IN RegisteredZipName VARCHAR(500), IN RegisteredStateName VARCHAR(500), IN NotApplicableResidence BOOLEAN)
BEGIN
    INSERT INTO dbo.AppRegisteredOffice (ApplicationId, RegisteredFlatNum, RegisteredBuildingName, RegisteredCountryName, RegisteredRoadName, RegisteredAreaName, RegisteredTownName, RegisteredZipName, RegisteredStateName, NotApplicableResidence)
    VALUES (ApplicationId, RegisteredFlatNum, RegisteredBuildingName, RegisteredCountryName, RegisteredRoadName, RegisteredAreaName, RegisteredTownName, RegisteredZipName, RegisteredStateName, NotApplicableResidence)
    ON DUPLICATE KEY UPDATE RegisteredFlatNum = VALUES(RegisteredFlatNum), RegisteredBuildingName = VALUES(RegisteredBuildingName), RegisteredCountryName = VALUES(RegisteredCountryName), RegisteredRoadName = VALUES(RegisteredRoadName), RegisteredAreaName = VALUES(RegisteredAreaName), RegisteredTownName = VALUES(RegisteredTownName), RegisteredZipName = VALUES(RegisteredZipName), RegisteredStateName = VALUES(RegisteredStateName), NotApplicableResidence = VALUES(NotApplicableResidence);
END //

CREATE PROCEDURE dbo.Update_RegisteredOffice(IN ApplicationId VARCHAR(50), IN RegisteredFlatNum VARCHAR(500), IN RegisteredBuildingName VARCHAR(500), IN RegisteredCountryName VARCHAR(10), IN RegisteredRoadName VARCHAR(500), IN RegisteredAreaName VARCHAR(500), IN RegisteredTownName VARCHAR(500), IN RegisteredZipName VARCHAR(500), IN RegisteredStateName VARCHAR(500), IN NotApplicableResidence BOOLEAN)
BEGIN
    CALL dbo.Upsert_RegisteredOffice(ApplicationId, RegisteredFlatNum, RegisteredBuildingName, RegisteredCountryName, RegisteredRoadName, RegisteredAreaName, RegisteredTownName, RegisteredZipName, RegisteredStateName, NotApplicableResidence);
END //

CREATE PROCEDURE dbo.Upsert_ForeignOffice(IN ApplicationId VARCHAR(50), IN ForeignFlatNum VARCHAR(500), IN ForeignBuildingName VARCHAR(500), IN ForeignCountryName VARCHAR(10), IN ForeignRoadName VARCHAR(500), IN ForeignAreaName VARCHAR(500), IN ForeignTownName VARCHAR(500), IN ForeignZipName VARCHAR(500), IN ForeignStateName VARCHAR(500), IN NotApplicableForeignOffice BOOLEAN)
BEGIN
    INSERT INTO dbo.AppForeignOffice (ApplicationId, ForeignFlatNum, ForeignBuildingName, ForeignCountryName, ForeignRoadName, ForeignAreaName, ForeignTownName, ForeignZipName, ForeignStateName, NotApplicableForeignOffice)
    VALUES (ApplicationId, ForeignFlatNum, ForeignBuildingName, ForeignCountryName, ForeignRoadName, ForeignAreaName, ForeignTownName, ForeignZipName, ForeignStateName, NotApplicableForeignOffice)
    ON DUPLICATE KEY UPDATE ForeignFlatNum = VALUES(ForeignFlatNum), ForeignBuildingName = VALUES(ForeignBuildingName), ForeignCountryName = VALUES(ForeignCountryName), ForeignRoadName = VALUES(ForeignRoadName), ForeignAreaName = VALUES(ForeignAreaName), ForeignTownName = VALUES(ForeignTownName), ForeignZipName = VALUES(ForeignZipName), ForeignStateName = VALUES(ForeignStateName), NotApplicableForeignOffice = VALUES(NotApplicableForeignOffice);
END //

CREATE PROCEDURE dbo.Update_ForeignOffice(IN ApplicationId VARCHAR(50), IN ForeignFlatNum VARCHAR(500), IN ForeignBuildingName VARCHAR(500), IN ForeignCountryName VARCHAR(10), IN ForeignRoadName VARCHAR(500), IN ForeignAreaName VARCHAR(500), IN ForeignTownName VARCHAR(500), IN ForeignZipName VARCHAR(500), IN ForeignStateName VARCHAR(500), IN NotApplicableForeignOffice BOOLEAN)
BEGIN
    CALL dbo.Upsert_ForeignOffice(ApplicationId, ForeignFlatNum, ForeignBuildingName, ForeignCountryName, ForeignRoadName, ForeignAreaName, ForeignTownName, ForeignZipName, ForeignStateName, NotApplicableForeignOffice);
END //

CREATE PROCEDURE dbo.Upsert_OfficeInIndia(IN ApplicationId VARCHAR(50), IN OfficeInIndiaRadio BOOLEAN, IN IndianFlatNum VARCHAR(500), IN IndianBuildingName VARCHAR(500), IN IndianCountryName VARCHAR(10), IN IndianRoadName VARCHAR(500), IN IndianAreaName VARCHAR(500), IN IndianTownName VARCHAR(500), IN IndianZipName VARCHAR(500), IN IndianStateName VARCHAR(500), IN NotApplicableIndOffice BOOLEAN)
BEGIN
    INSERT INTO dbo.AppOfficeInIndia (ApplicationId, OfficeInIndiaRadio, IndianFlatNum, IndianBuildingName, IndianCountryName, IndianRoadName, IndianAreaName, IndianTownName, IndianZipName, IndianStateName, NotApplicableIndOffice)
    VALUES (ApplicationId, OfficeInIndiaRadio, IndianFlatNum, IndianBuildingName, IndianCountryName, IndianRoadName, IndianAreaName, IndianTownName, IndianZipName, IndianStateName, NotApplicableIndOffice)
    ON DUPLICATE KEY UPDATE OfficeInIndiaRadio = VALUES(OfficeInIndiaRadio), IndianFlatNum = VALUES(IndianFlatNum), IndianBuildingName = VALUES(IndianBuildingName), IndianCountryName = VALUES(IndianCountryName), IndianRoadName = VALUES(IndianRoadName), IndianAreaName = VALUES(IndianAreaName), IndianTownName = VALUES(IndianTownName), IndianZipName = VALUES(IndianZipName), IndianStateName = VALUES(IndianStateName), NotApplicableIndOffice = VALUES(NotApplicableIndOffice);
END //

CREATE PROCEDURE dbo.Update_OfficeInIndia(IN ApplicationId VARCHAR(50), IN OfficeInIndiaRadio BOOLEAN, IN IndianFlatNum VARCHAR(500), IN IndianBuildingName VARCHAR(500), IN IndianCountryName VARCHAR(10), IN IndianRoadName VARCHAR(500), IN IndianAreaName VARCHAR(500), IN IndianTownName VARCHAR(500), IN IndianZipName VARCHAR(500), IN IndianStateName VARCHAR(500), IN NotApplicableIndOffice BOOLEAN)
BEGIN
    CALL dbo.Upsert_OfficeInIndia(ApplicationId, OfficeInIndiaRadio, IndianFlatNum, IndianBuildingName, IndianCountryName, IndianRoadName, IndianAreaName, IndianTownName, IndianZipName, IndianStateName, NotApplicableIndOffice);
END //

CREATE PROCEDURE dbo.Upsert_ContactDetails(IN ApplicationId VARCHAR(50), IN MobileNumber VARCHAR(500), IN EmailId VARCHAR(500), IN Website VARCHAR(500))
BEGIN
    INSERT INTO dbo.AppContactDetails (ApplicationId, MobileNumber, EmailId, Website)
    VALUES (ApplicationId, MobileNumber, EmailId, Website)
    ON DUPLICATE KEY UPDATE MobileNumber = VALUES(MobileNumber), EmailId = VALUES(EmailId), Website = VALUES(Website);
END //

CREATE PROCEDURE dbo.Update_ContactDetails(IN ApplicationId VARCHAR(50), IN MobileNumber VARCHAR(500), IN EmailId VARCHAR(500), IN Website VARCHAR(500))
BEGIN
    CALL dbo.Upsert_ContactDetails(ApplicationId, MobileNumber, EmailId, Website);
END //

CREATE PROCEDURE dbo.Upsert_InvestmentManager(IN ApplicationId VARCHAR(50), IN NameOfEntity VARCHAR(500), IN TypeOfEntity VARCHAR(500), IN Country VARCHAR(10), IN TelephoneNumber VARCHAR(500), IN FaxNumber VARCHAR(500), IN EmailId VARCHAR(500))
BEGIN
    INSERT INTO dbo.AppInvestmentManager (ApplicationId, NameOfEntity, TypeOfEntity, Country, TelephoneNumber, FaxNumber, EmailId)
    VALUES (ApplicationId, NameOfEntity, TypeOfEntity, Country, TelephoneNumber, FaxNumber, EmailId)
    ON DUPLICATE KEY UPDATE NameOfEntity = VALUES(NameOfEntity), TypeOfEntity = VALUES(TypeOfEntity), Country = VALUES(Country), TelephoneNumber = VALUES(TelephoneNumber), FaxNumber = VALUES(FaxNumber), EmailId = VALUES(EmailId);
END //

CREATE PROCEDURE dbo.Update_InvestmentManager(IN ApplicationId VARCHAR(50), IN NameOfEntity VARCHAR(500), IN TypeOfEntity VARCHAR(500), IN Country VARCHAR(10), IN TelephoneNumber VARCHAR(500), IN FaxNumber VARCHAR(500), IN EmailId VARCHAR(500))
BEGIN
    CALL dbo.Upsert_InvestmentManager(ApplicationId, NameOfEntity, TypeOfEntity, Country, TelephoneNumber, FaxNumber, EmailId);
END //

CREATE PROCEDURE dbo.Upsert_ComplianceOfficerInfo(IN ApplicationId VARCHAR(50), IN ComplianceOfficerInfoName VARCHAR(500), IN ComplianceOfficerInfoJob VARCHAR(500), IN ComplianceOfficerInfoMobile VARCHAR(500), IN ComplianceOfficerInfoFax VARCHAR(500), IN ComplianceOfficerInfoEmail VARCHAR(500))
BEGIN
    INSERT INTO dbo.AppComplianceOfficerInfo (ApplicationId, ComplianceOfficerInfoName, ComplianceOfficerInfoJob, ComplianceOfficerInfoMobile, ComplianceOfficerInfoFax, ComplianceOfficerInfoEmail)
    VALUES (ApplicationId, ComplianceOfficerInfoName, ComplianceOfficerInfoJob, ComplianceOfficerInfoMobile, ComplianceOfficerInfoFax, ComplianceOfficerInfoEmail)
    ON DUPLICATE KEY UPDATE ComplianceOfficerInfoName = VALUES(ComplianceOfficerInfoName), ComplianceOfficerInfoJob = VALUES(ComplianceOfficerInfoJob), ComplianceOfficerInfoMobile = VALUES(ComplianceOfficerInfoMobile), ComplianceOfficerInfoFax = VALUES(ComplianceOfficerInfoFax), ComplianceOfficerInfoEmail = VALUES(ComplianceOfficerInfoEmail);
END //

CREATE PROCEDURE dbo.Update_ComplianceOfficerInfo(IN ApplicationId VARCHAR(50), IN ComplianceOfficerInfoName VARCHAR(500), IN ComplianceOfficerInfoJob VARCHAR(500), IN ComplianceOfficerInfoMobile VARCHAR(500), IN ComplianceOfficerInfoFax VARCHAR(500), IN ComplianceOfficerInfoEmail VARCHAR(500))
BEGIN
    CALL dbo.Upsert_ComplianceOfficerInfo(ApplicationId, ComplianceOfficerInfoName, ComplianceOfficerInfoJob, ComplianceOfficerInfoMobile, ComplianceOfficerInfoFax, ComplianceOfficerInfoEmail);
END //

CREATE PROCEDURE dbo.Upsert_ApplicantType(IN ApplicationId VARCHAR(50), IN ApplicantTypeName VARCHAR(500), IN ApplicantTypeOtherEntity VARCHAR(500))
BEGIN
    INSERT INTO dbo.AppApplicantType (ApplicationId, ApplicantTypeName, ApplicantTypeOtherEntity)
    VALUES (ApplicationId, ApplicantTypeName, ApplicantTypeOtherEntity)
    ON DUPLICATE KEY UPDATE ApplicantTypeName = VALUES(ApplicantTypeName), ApplicantTypeOtherEntity = VALUES(ApplicantTypeOtherEntity);
END //

CREATE PROCEDURE dbo.Update_ApplicantType(IN ApplicationId VARCHAR(50), IN ApplicantTypeName VARCHAR(500), IN ApplicantTypeOtherEntity VARCHAR(500))
BEGIN
    CALL dbo.Upsert_ApplicantType(ApplicationId, ApplicantTypeName, ApplicantTypeOtherEntity);
END //

CREATE PROCEDURE dbo.Upsert_IncomeDetails(IN ApplicationId VARCHAR(50), IN BusinessCode VARCHAR(500), IN AnnualIncome VARCHAR(500), IN AssetLess VARCHAR(500), IN AsOnDate DATETIME, IN IncomeSource VARCHAR(500))
BEGIN
    INSERT INTO dbo.AppIncomeDetails (ApplicationId, BusinessCode, AnnualIncome, AssetLess, AsOnDate, IncomeSource)
    VALUES (ApplicationId, BusinessCode, AnnualIncome, AssetLess, AsOnDate, IncomeSource)
    ON DUPLICATE KEY UPDATE BusinessCode = VALUES(BusinessCode), AnnualIncome = VALUES(AnnualIncome), AssetLess = VALUES(AssetLess), AsOnDate = VALUES(AsOnDate), IncomeSource = VALUES(IncomeSource);
END //

CREATE PROCEDURE dbo.Update_IncomeDetails(IN ApplicationId VARCHAR(50), IN BusinessCode VARCHAR(500), IN AnnualIncome VARCHAR(500), IN AssetLess VARCHAR(500), IN AsOnDate DATETIME, IN IncomeSource VARCHAR(500))
BEGIN
    CALL dbo.Upsert_IncomeDetails(ApplicationId, BusinessCode, AnnualIncome, AssetLess, AsOnDate, IncomeSource);
END //

CREATE PROCEDURE dbo.Upsert_RegistrationForm(IN ApplicationId VARCHAR(50), IN ProvidedValidForm BOOLEAN, IN RegulatoryAuthorityName VARCHAR(500), IN RegulatoryAuthorityCountry VARCHAR(500), IN RegulatoryAuthorityWebsite VARCHAR(500), IN RegulatoryAuthorityRegNumber VARCHAR(500), IN RegulatoryAuthorityCategory VARCHAR(500), IN DdpRegistrationNumber VARCHAR(500), IN CustodianRegistrationNumber VARCHAR(500), IN DpRegistrationNumber VARCHAR(500), IN SelectedCity VARCHAR(500), IN HasOtherEntity BOOLEAN, IN OtherEntityDetails VARCHAR(500))
BEGIN
    INSERT INTO dbo.AppRegistrationForm (ApplicationId, ProvidedValidForm, RegulatoryAuthorityName, RegulatoryAuthorityCountry, RegulatoryAuthorityWebsite, RegulatoryAuthorityRegNumber, RegulatoryAuthorityCategory, DdpRegistrationNumber, CustodianRegistrationNumber, DpRegistrationNumber, SelectedCity, HasOtherEntity, OtherEntityDetails)
    VALUES (ApplicationId, ProvidedValidForm, RegulatoryAuthorityName, RegulatoryAuthorityCountry, RegulatoryAuthorityWebsite, RegulatoryAuthorityRegNumber, RegulatoryAuthorityCategory, DdpRegistrationNumber, CustodianRegistrationNumber, DpRegistrationNumber, SelectedCity, HasOtherEntity, OtherEntityDetails)
    ON DUPLICATE KEY UPDATE ProvidedValidForm = VALUES(ProvidedValidForm), RegulatoryAuthorityName = VALUES(RegulatoryAuthorityName), RegulatoryAuthorityCountry = VALUES(RegulatoryAuthorityCountry), RegulatoryAuthorityWebsite = VALUES(RegulatoryAuthorityWebsite), RegulatoryAuthorityRegNumber = VALUES(RegulatoryAuthorityRegNumber), RegulatoryAuthorityCategory = VALUES(RegulatoryAuthorityCategory), DdpRegistrationNumber = VALUES(DdpRegistrationNumber), CustodianRegistrationNumber = VALUES(CustodianRegistrationNumber), DpRegistrationNumber = VALUES(DpRegistrationNumber), SelectedCity = VALUES(SelectedCity), HasOtherEntity = VALUES(HasOtherEntity), OtherEntityDetails = VALUES(OtherEntityDetails);
END //

CREATE PROCEDURE dbo.Update_RegistrationForm(IN ApplicationId VARCHAR(50), IN ProvidedValidForm BOOLEAN, IN RegulatoryAuthorityName VARCHAR(500), IN RegulatoryAuthorityCountry VARCHAR(500), IN RegulatoryAuthorityWebsite VARCHAR(500), IN RegulatoryAuthorityRegNumber VARCHAR(500), IN RegulatoryAuthorityCategory VARCHAR(500), IN DdpRegistrationNumber VARCHAR(500), IN CustodianRegistrationNumber VARCHAR(500), IN DpRegistrationNumber VARCHAR(500), IN SelectedCity VARCHAR(500), IN HasOtherEntity BOOLEAN, IN OtherEntityDetails VARCHAR(500))
BEGIN
    CALL dbo.Upsert_RegistrationForm(ApplicationId, ProvidedValidForm, RegulatoryAuthorityName, RegulatoryAuthorityCountry, RegulatoryAuthorityWebsite, RegulatoryAuthorityRegNumber, RegulatoryAuthorityCategory, DdpRegistrationNumber, CustodianRegistrationNumber, DpRegistrationNumber, SelectedCity, HasOtherEntity, OtherEntityDetails);
END //

CREATE PROCEDURE dbo.sp_Upsert_CustodianInfo(IN ApplicationId VARCHAR(50), IN Name VARCHAR(500), IN Value VARCHAR(500), IN RegistrationNumber VARCHAR(500))
BEGIN
    INSERT INTO dbo.AppCustodianInfo (ApplicationId, Name, Value, RegistrationNumber)
    VALUES (ApplicationId, Name, Value, RegistrationNumber)
    ON DUPLICATE KEY UPDATE Name = VALUES(Name), Value = VALUES(Value), RegistrationNumber = VALUES(RegistrationNumber);
END //

CREATE PROCEDURE dbo.Update_CustodianInfo(IN ApplicationId VARCHAR(50), IN Name VARCHAR(500), IN Value VARCHAR(500), IN RegistrationNumber VARCHAR(500))
BEGIN
    CALL dbo.sp_Upsert_CustodianInfo(ApplicationId, Name, Value, RegistrationNumber);
END //

CREATE PROCEDURE dbo.sp_Upsert_DdpInfo(IN ApplicationId VARCHAR(50), IN Name VARCHAR(500), IN Value VARCHAR(500), IN RegistrationNumber VARCHAR(500), IN DdpId INT)
BEGIN
    INSERT INTO dbo.AppDdpInfo (ApplicationId, Name, Value, RegistrationNumber, DdpId)
    VALUES (ApplicationId, Name, Value, RegistrationNumber, DdpId)
    ON DUPLICATE KEY UPDATE Name = VALUES(Name), Value = VALUES(Value), RegistrationNumber = VALUES(RegistrationNumber), DdpId = VALUES(DdpId);
END //

CREATE PROCEDURE dbo.Update_DdpInfo(IN ApplicationId VARCHAR(50), IN Name VARCHAR(500), IN Value VARCHAR(500), IN RegistrationNumber VARCHAR(500), IN DdpId INT)
BEGIN
    CALL dbo.sp_Upsert_DdpInfo(ApplicationId, Name, Value, RegistrationNumber, DdpId);
END //

CREATE PROCEDURE dbo.sp_Upsert_DpInfo(IN ApplicationId VARCHAR(50), IN Name VARCHAR(500), IN Value VARCHAR(500), IN RegistrationNumber VARCHAR(500), IN DdpId INT)
BEGIN
    INSERT INTO dbo.AppDpInfo (ApplicationId, Name, Value, RegistrationNumber, DdpId)
    VALUES (ApplicationId, Name, Value, RegistrationNumber, DdpId)
    ON DUPLICATE KEY UPDATE Name = VALUES(Name), Value = VALUES(Value), RegistrationNumber = VALUES(RegistrationNumber), DdpId = VALUES(DdpId);
END //

CREATE PROCEDURE dbo.sp_Update_DpInfo(IN ApplicationId VARCHAR(50), IN Name VARCHAR(500), IN Value VARCHAR(500), IN RegistrationNumber VARCHAR(500), IN DdpId INT)
BEGIN
    CALL dbo.sp_Upsert_DpInfo(ApplicationId, Name, Value, RegistrationNumber, DdpId);
END //

CREATE PROCEDURE dbo.sp_Upsert_DesignatedBank(IN ApplicationId VARCHAR(50), IN DesignatedBankAddress VARCHAR(500))
BEGIN
    INSERT INTO dbo.AppDesignatedBank (ApplicationId, DesignatedBankAddress)
    VALUES (ApplicationId, DesignatedBankAddress)
    ON DUPLICATE KEY UPDATE DesignatedBankAddress = VALUES(DesignatedBankAddress);
END //

CREATE PROCEDURE dbo.sp_Update_DesignatedBank(IN ApplicationId VARCHAR(50), IN DesignatedBankAddress VARCHAR(500))
BEGIN
    CALL dbo.sp_Upsert_DesignatedBank(ApplicationId, DesignatedBankAddress);
END //

CREATE PROCEDURE dbo.sp_Upsert_DesignatedBankName(IN ApplicationId VARCHAR(50), IN Name VARCHAR(500), IN Value VARCHAR(500), IN Address VARCHAR(500))
BEGIN
    INSERT INTO dbo.AppDesignatedBankName (ApplicationId, Name, Value, Address)
    VALUES (ApplicationId, Name, Value, Address)
    ON DUPLICATE KEY UPDATE Name = VALUES(Name), Value = VALUES(Value), Address = VALUES(Address);
END //

CREATE PROCEDURE dbo.sp_Update_DesignatedBankName(IN ApplicationId VARCHAR(50), IN Name VARCHAR(500), IN Value VARCHAR(500), IN Address VARCHAR(500))
BEGIN
    CALL dbo.sp_Upsert_DesignatedBankName(ApplicationId, Name, Value, Address);
END //

CREATE PROCEDURE dbo.sp_Upsert_DisciplinaryHistory(IN ApplicationId VARCHAR(50), IN DisciplinaryHistoryRadio BOOLEAN, IN DisciplinaryHistoryText VARCHAR(2000))
BEGIN
    INSERT INTO dbo.AppDisciplinaryHistory (ApplicationId, DisciplinaryHistoryRadio, DisciplinaryHistoryText)
    VALUES (ApplicationId, DisciplinaryHistoryRadio, DisciplinaryHistoryText)
    ON DUPLICATE KEY UPDATE DisciplinaryHistoryRadio = VALUES(DisciplinaryHistoryRadio), DisciplinaryHistoryText = VALUES(DisciplinaryHistoryText);
END //

CREATE PROCEDURE dbo.sp_Update_DisciplinaryHistory(IN ApplicationId VARCHAR(50), IN DisciplinaryHistoryRadio BOOLEAN, IN DisciplinaryHistoryText VARCHAR(2000))
BEGIN
    CALL dbo.sp_Upsert_DisciplinaryHistory(ApplicationId, DisciplinaryHistoryRadio, DisciplinaryHistoryText);
END //

CREATE PROCEDURE dbo.sp_Upsert_HasPan(IN ApplicationId VARCHAR(50), IN HasPanRadio BOOLEAN, IN HasPanNumber VARCHAR(500))
BEGIN
    INSERT INTO dbo.AppHasPan (ApplicationId, HasPanRadio, HasPanNumber)
    VALUES (ApplicationId, HasPanRadio, HasPanNumber)
    ON DUPLICATE KEY UPDATE HasPanRadio = VALUES(HasPanRadio), HasPanNumber = VALUES(HasPanNumber);
END //

CREATE PROCEDURE dbo.sp_Update_HasPan(IN ApplicationId VARCHAR(50), IN HasPanRadio BOOLEAN, IN HasPanNumber VARCHAR(500))
BEGIN
    CALL dbo.sp_Upsert_HasPan(ApplicationId, HasPanRadio, HasPanNumber);
END //

CREATE PROCEDURE dbo.sp_Upsert_PriorAssociation(IN ApplicationId VARCHAR(50), IN PriorAssociationRadio BOOLEAN)
BEGIN
    INSERT INTO dbo.AppPriorAssociation (ApplicationId, PriorAssociationRadio)
    VALUES (ApplicationId, PriorAssociationRadio)
    ON DUPLICATE KEY UPDATE PriorAssociationRadio = VALUES(PriorAssociationRadio);
END //

CREATE PROCEDURE dbo.sp_Update_PriorAssociation(IN ApplicationId VARCHAR(50), IN PriorAssociationRadio BOOLEAN)
BEGIN
    CALL dbo.sp_Upsert_PriorAssociation(ApplicationId, PriorAssociationRadio);
END //

CREATE PROCEDURE dbo.sp_Upsert_ThroughGlobalCustodian(IN ApplicationId VARCHAR(50), IN ThroughGlobalCustodianRadio BOOLEAN, IN ThroughGlobalCustodianName VARCHAR(500), IN ThroughGlobalCustodianAddress VARCHAR(500), IN ThroughGlobalCustodianRegistration VARCHAR(500), IN ThroughGlobalCustodianCountry VARCHAR(10))
BEGIN
    INSERT INTO dbo.AppThroughGlobalCustodian (ApplicationId, ThroughGlobalCustodianRadio, ThroughGlobalCustodianName, ThroughGlobalCustodianAddress, ThroughGlobalCustodianRegistration, ThroughGlobalCustodianCountry)
    VALUES (ApplicationId, ThroughGlobalCustodianRadio, ThroughGlobalCustodianName, ThroughGlobalCustodianAddress, ThroughGlobalCustodianRegistration, ThroughGlobalCustodianCountry)
    ON DUPLICATE KEY UPDATE ThroughGlobalCustodianRadio = VALUES(ThroughGlobalCustodianRadio), ThroughGlobalCustodianName = VALUES(ThroughGlobalCustodianName), ThroughGlobalCustodianAddress = VALUES(ThroughGlobalCustodianAddress), ThroughGlobalCustodianRegistration = VALUES(ThroughGlobalCustodianRegistration), ThroughGlobalCustodianCountry = VALUES(ThroughGlobalCustodianCountry);
END //

CREATE PROCEDURE dbo.sp_Update_ThroughGlobalCustodian(IN ApplicationId VARCHAR(50), IN ThroughGlobalCustodianRadio BOOLEAN, IN ThroughGlobalCustodianName VARCHAR(500), IN ThroughGlobalCustodianAddress VARCHAR(500), IN ThroughGlobalCustodianRegistration VARCHAR(500), IN ThroughGlobalCustodianCountry VARCHAR(10))
BEGIN
    CALL dbo.sp_Upsert_ThroughGlobalCustodian(ApplicationId, ThroughGlobalCustodianRadio, ThroughGlobalCustodianName, ThroughGlobalCustodianAddress, ThroughGlobalCustodianRegistration, ThroughGlobalCustodianCountry);
END //

CREATE PROCEDURE dbo.sp_UpsertDeclarationAndUndertaking(IN ApplicationId VARCHAR(50), IN Name VARCHAR(500), IN Capacity VARCHAR(500), IN Place VARCHAR(500), IN "Date" DATETIME, IN NameOfSignatory VARCHAR(500), IN DesignationOfSignatory VARCHAR(500), IN DateOfSignature DATETIME, IN Signature TEXT)
BEGIN
    INSERT INTO dbo.AppDeclarationAndUndertaking (ApplicationId, Name, Capacity, Place, "Date", NameOfSignatory, DesignationOfSignatory, DateOfSignature, Signature)
    VALUES (ApplicationId, Name, Capacity, Place, "Date", NameOfSignatory, DesignationOfSignatory, DateOfSignature, Signature)
    ON DUPLICATE KEY UPDATE Name = VALUES(Name), Capacity = VALUES(Capacity), Place = VALUES(Place), "Date" = VALUES("Date"), NameOfSignatory = VALUES(NameOfSignatory), DesignationOfSignatory = VALUES(DesignationOfSignatory), DateOfSignature = VALUES(DateOfSignature), Signature = VALUES(Signature);
END //

CREATE PROCEDURE dbo.sp_UpdateDeclarationAndUndertaking(IN ApplicationId VARCHAR(50), IN Name VARCHAR(500), IN Capacity VARCHAR(500), IN Place VARCHAR(500), IN "Date" DATETIME, IN NameOfSignatory VARCHAR(500), IN DesignationOfSignatory VARCHAR(500), IN DateOfSignature DATETIME, IN Signature TEXT)
BEGIN
    CALL dbo.sp_UpsertDeclarationAndUndertaking(ApplicationId, Name, Capacity, Place, "Date", NameOfSignatory, DesignationOfSignatory, DateOfSignature, Signature);
END //

CREATE PROCEDURE dbo.UpsertDraftAnextureForm(IN ApplicationId VARCHAR(50), IN IntermediateMaterial BOOLEAN, IN EntityHolding VARCHAR(500), IN NoEntityHolding BOOLEAN, IN BeneficialOwnership BOOLEAN)
BEGIN
    INSERT INTO dbo.AppAnextureForm (ApplicationId, IntermediateMaterial, EntityHolding, NoEntityHolding, BeneficialOwnership)
    VALUES (ApplicationId, IntermediateMaterial, EntityHolding, NoEntityHolding, BeneficialOwnership)
    ON DUPLICATE KEY UPDATE IntermediateMaterial = VALUES(IntermediateMaterial), EntityHolding = VALUES(EntityHolding), NoEntityHolding = VALUES(NoEntityHolding), BeneficialOwnership = VALUES(BeneficialOwnership);
END //

CREATE PROCEDURE dbo.UpdateDraftAnextureForm(IN ApplicationId VARCHAR(50), IN IntermediateMaterial BOOLEAN, IN EntityHolding VARCHAR(500), IN NoEntityHolding BOOLEAN, IN BeneficialOwnership BOOLEAN)
BEGIN
    CALL dbo.UpsertDraftAnextureForm(ApplicationId, IntermediateMaterial, EntityHolding, NoEntityHolding, BeneficialOwnership);
END //

CREATE PROCEDURE dbo.UpsertSegregatedPortfolio(IN ApplicationId VARCHAR(50), IN SeggregatedPortfolioRadio BOOLEAN, IN SeggregatedPortfolioText VARCHAR(2000))
BEGIN
    INSERT INTO dbo.AppSegregatedPortfolio (ApplicationId, SeggregatedPortfolioRadio, SeggregatedPortfolioText)
    VALUES (ApplicationId, SeggregatedPortfolioRadio, SeggregatedPortfolioText)
    ON DUPLICATE KEY UPDATE SeggregatedPortfolioRadio = VALUES(SeggregatedPortfolioRadio), SeggregatedPortfolioText = VALUES(SeggregatedPortfolioText);
END //

CREATE PROCEDURE dbo.UpdateSegregatedPortfolio(IN ApplicationId VARCHAR(50), IN SeggregatedPortfolioRadio BOOLEAN, IN SeggregatedPortfolioText VARCHAR(2000))
BEGIN
    CALL dbo.UpsertSegregatedPortfolio(ApplicationId, SeggregatedPortfolioRadio, SeggregatedPortfolioText);
END //

CREATE PROCEDURE dbo.UpsertBankDeclaration(IN ApplicationId VARCHAR(50), IN BankDeclarationRadio VARCHAR(500), IN BankDeclarationText VARCHAR(2000))
BEGIN
    INSERT INTO dbo.AppBankDeclaration (ApplicationId, BankDeclarationRadio, BankDeclarationText)
    VALUES (ApplicationId, BankDeclarationRadio, BankDeclarationText)
    ON DUPLICATE KEY UPDATE BankDeclarationRadio = VALUES(BankDeclarationRadio), BankDeclarationText = VALUES(BankDeclarationText);
END //

CREATE PROCEDURE dbo.UpdateBankDeclaration(IN ApplicationId VARCHAR(50), IN BankDeclarationRadio VARCHAR(500), IN BankDeclarationText VARCHAR(2000))
BEGIN
    CALL dbo.UpsertBankDeclaration(ApplicationId, BankDeclarationRadio, BankDeclarationText);
END //

CREATE PROCEDURE dbo.UpsertConsentIntermediary(IN ApplicationId VARCHAR(50), IN ConsentIntermediaryRadio BOOLEAN, IN ConsentIntermediaryName VARCHAR(500), IN ConsentIntermediaryEmail1 VARCHAR(500), IN ConsentIntermediaryEmail2 VARCHAR(500), IN ConsentIntermediaryEmail3 VARCHAR(500), IN ConsentIntermediaryMobile VARCHAR(500))
BEGIN
    INSERT INTO dbo.AppConsentIntermediary (ApplicationId, ConsentIntermediaryRadio, ConsentIntermediaryName, ConsentIntermediaryEmail1, ConsentIntermediaryEmail2, ConsentIntermediaryEmail3, ConsentIntermediaryMobile)
    VALUES (ApplicationId, ConsentIntermediaryRadio, ConsentIntermediaryName, ConsentIntermediaryEmail1, ConsentIntermediaryEmail2, ConsentIntermediaryEmail3, ConsentIntermediaryMobile)
    ON DUPLICATE KEY UPDATE ConsentIntermediaryRadio = VALUES(ConsentIntermediaryRadio), ConsentIntermediaryName = VALUES(ConsentIntermediaryName), ConsentIntermediaryEmail1 = VALUES(ConsentIntermediaryEmail1), ConsentIntermediaryEmail2 = VALUES(ConsentIntermediaryEmail2), ConsentIntermediaryEmail3 = VALUES(ConsentIntermediaryEmail3), ConsentIntermediaryMobile = VALUES(ConsentIntermediaryMobile);
END //

CREATE PROCEDURE dbo.UpdateConsentIntermediary(IN ApplicationId VARCHAR(50), IN ConsentIntermediaryRadio BOOLEAN, IN ConsentIntermediaryName VARCHAR(500), IN ConsentIntermediaryEmail1 VARCHAR(500), IN ConsentIntermediaryEmail2 VARCHAR(500), IN ConsentIntermediaryEmail3 VARCHAR(500), IN ConsentIntermediaryMobile VARCHAR(500))
BEGIN
    CALL dbo.UpsertConsentIntermediary(ApplicationId, ConsentIntermediaryRadio, ConsentIntermediaryName, ConsentIntermediaryEmail1, ConsentIntermediaryEmail2, ConsentIntermediaryEmail3, ConsentIntermediaryMobile);
END //


-- ---------------------------------------------------------------- list rows, one per key (save and update)

CREATE PROCEDURE dbo.Upsert_ManagingOfficial(IN ApplicationId VARCHAR(50), IN GovernmentIdNumber VARCHAR(500), IN NameAndAddress VARCHAR(500), IN DateOfBirth DATETIME, IN TaxResidencyJurisdiction VARCHAR(10), IN Nationality VARCHAR(10), IN ActingAsGroupDetails VARCHAR(500), IN BoGroupShareholding VARCHAR(500))
BEGIN
    IF EXISTS (SELECT 1 FROM dbo.AppManagingOfficial t WHERE t.ApplicationId = ApplicationId AND t.GovernmentIdNumber <=> GovernmentIdNumber) THEN
        UPDATE dbo.AppManagingOfficial t SET t.NameAndAddress = NameAndAddress, t.DateOfBirth = DateOfBirth, t.TaxResidencyJurisdiction = TaxResidencyJurisdiction, t.Nationality = Nationality, t.ActingAsGroupDetails = ActingAsGroupDetails, t.BoGroupShareholding = BoGroupShareholding WHERE t.ApplicationId = ApplicationId AND t.GovernmentIdNumber <=> GovernmentIdNumber;
    ELSE
        INSERT INTO dbo.AppManagingOfficial (ApplicationId, GovernmentIdNumber, NameAndAddress, DateOfBirth, TaxResidencyJurisdiction, Nationality, ActingAsGroupDetails, BoGroupShareholding) VALUES (ApplicationId, GovernmentIdNumber, NameAndAddress, DateOfBirth, TaxResidencyJurisdiction, Nationality, ActingAsGroupDetails, BoGroupShareholding);
    END IF;
END //

CREATE PROCEDURE dbo.Update_ManagingOfficial(IN ApplicationId VARCHAR(50), IN GovernmentIdNumber VARCHAR(500), IN NameAndAddress VARCHAR(500), IN DateOfBirth DATETIME, IN TaxResidencyJurisdiction VARCHAR(10), IN Nationality VARCHAR(10), IN ActingAsGroupDetails VARCHAR(500), IN BoGroupShareholding VARCHAR(500))
BEGIN
    CALL dbo.Upsert_ManagingOfficial(ApplicationId, GovernmentIdNumber, NameAndAddress, DateOfBirth, TaxResidencyJurisdiction, Nationality, ActingAsGroupDetails, BoGroupShareholding);
END //

CREATE PROCEDURE dbo.sp_Upsert_PriorAssociationRow(IN ApplicationId VARCHAR(50), IN SebiRegNumber VARCHAR(500), IN EntityName VARCHAR(500), IN RegistrationType VARCHAR(500), IN FromDate VARCHAR(500), IN ToDate VARCHAR(500))
BEGIN
    IF EXISTS (SELECT 1 FROM dbo.AppPriorAssociationRow t WHERE t.ApplicationId = ApplicationId AND t.SebiRegNumber <=> SebiRegNumber) THEN
        UPDATE dbo.AppPriorAssociationRow t SET t.EntityName = EntityName, t.RegistrationType = RegistrationType, t.FromDate = FromDate, t.ToDate = ToDate WHERE t.ApplicationId = ApplicationId AND t.SebiRegNumber <=> SebiRegNumber;
    ELSE
        INSERT INTO dbo.AppPriorAssociationRow (ApplicationId, SebiRegNumber, EntityName, RegistrationType, FromDate, ToDate) VALUES (ApplicationId, SebiRegNumber, EntityName, RegistrationType, FromDate, ToDate);
    END IF;
END //

CREATE PROCEDURE dbo.sp_Update_PriorAssociationRow(IN ApplicationId VARCHAR(50), IN SebiRegNumber VARCHAR(500), IN EntityName VARCHAR(500), IN RegistrationType VARCHAR(500), IN RegDateFrom VARCHAR(500), IN RegDateTo VARCHAR(500))
BEGIN
    CALL dbo.sp_Upsert_PriorAssociationRow(ApplicationId, SebiRegNumber, EntityName, RegistrationType, RegDateFrom, RegDateTo);
END //

CREATE PROCEDURE dbo.UpsertInformationOfSaSmFvciApplicant(IN ApplicationId VARCHAR(50), IN Name VARCHAR(500), IN RelationWithApplicant VARCHAR(500), IN Pan VARCHAR(500), IN Nationatlity VARCHAR(10), IN DateOfBirth DATETIME, IN ResidentialAddress VARCHAR(500), IN IdentityDocNumber VARCHAR(500))
BEGIN
    IF EXISTS (SELECT 1 FROM dbo.AppInformationOfSaSmFvciApplicant t WHERE t.ApplicationId = ApplicationId AND t.Name <=> Name) THEN
        UPDATE dbo.AppInformationOfSaSmFvciApplicant t SET t.RelationWithApplicant = RelationWithApplicant, t.Pan = Pan, t.Nationatlity = Nationatlity, t.DateOfBirth = DateOfBirth, t.ResidentialAddress = ResidentialAddress, t.IdentityDocNumber = IdentityDocNumber WHERE t.ApplicationId = ApplicationId AND t.Name <=> Name;
    ELSE
        INSERT INTO dbo.AppInformationOfSaSmFvciApplicant (ApplicationId, Name, RelationWithApplicant, Pan, Nationatlity, DateOfBirth, ResidentialAddress, IdentityDocNumber) VALUES (ApplicationId, Name, RelationWithApplicant, Pan, Nationatlity, DateOfBirth, ResidentialAddress, IdentityDocNumber);
    END IF;
END //

CREATE PROCEDURE dbo.UpdateInformationOfSaSmFvciApplicant(IN ApplicationId VARCHAR(50), IN Name VARCHAR(500), IN RelationWithApplicant VARCHAR(500), IN Pan VARCHAR(500), IN Nationatlity VARCHAR(10), IN DateOfBirth DATETIME, IN ResidentialAddress VARCHAR(500), IN IdentityDocNumber VARCHAR(500))
BEGIN
    CALL dbo.UpsertInformationOfSaSmFvciApplicant(ApplicationId, Name, RelationWithApplicant, Pan, Nationatlity, DateOfBirth, ResidentialAddress, IdentityDocNumber);
END //

CREATE PROCEDURE dbo.UpsertMaterialShareholder(IN ApplicationId VARCHAR(50), IN NameOfBeneficialOwner VARCHAR(500), IN DirectIndirectStake VARCHAR(500), IN NameOfEntities VARCHAR(500), IN CountryOfIncorporationOrNationality VARCHAR(10), IN PercentageStakeHeld DECIMAL(9,4), IN IndividualOrNonIndividual VARCHAR(500))
BEGIN
    IF EXISTS (SELECT 1 FROM dbo.AppMaterialShareholder t WHERE t.ApplicationId = ApplicationId AND t.NameOfBeneficialOwner <=> NameOfBeneficialOwner) THEN
        UPDATE dbo.AppMaterialShareholder t SET t.DirectIndirectStake = DirectIndirectStake, t.NameOfEntities = NameOfEntities, t.CountryOfIncorporationOrNationality = CountryOfIncorporationOrNationality, t.PercentageStakeHeld = PercentageStakeHeld, t.IndividualOrNonIndividual = IndividualOrNonIndividual WHERE t.ApplicationId = ApplicationId AND t.NameOfBeneficialOwner <=> NameOfBeneficialOwner;
    ELSE
        INSERT INTO dbo.AppMaterialShareholder (ApplicationId, NameOfBeneficialOwner, DirectIndirectStake, NameOfEntities, CountryOfIncorporationOrNationality, PercentageStakeHeld, IndividualOrNonIndividual) VALUES (ApplicationId, NameOfBeneficialOwner, DirectIndirectStake, NameOfEntities, CountryOfIncorporationOrNationality, PercentageStakeHeld, IndividualOrNonIndividual);
    END IF;
END //

CREATE PROCEDURE dbo.UpdateMaterialShareholder(IN ApplicationId VARCHAR(50), IN NameOfBeneficialOwner VARCHAR(500), IN DirectIndirectStake VARCHAR(500), IN NameOfEntities VARCHAR(500), IN CountryOfIncorporationOrNationality VARCHAR(10), IN PercentageStakeHeld DECIMAL(9,4), IN IndividualOrNonIndividual VARCHAR(500))
BEGIN
    CALL dbo.UpsertMaterialShareholder(ApplicationId, NameOfBeneficialOwner, DirectIndirectStake, NameOfEntities, CountryOfIncorporationOrNationality, PercentageStakeHeld, IndividualOrNonIndividual);
END //

CREATE PROCEDURE dbo.UpsertBeneficialOwners(IN ApplicationId VARCHAR(50), IN NameOfBeneficialOwner VARCHAR(500), IN MethodOfControl VARCHAR(1000), IN CountryOfIncorporation VARCHAR(10), IN PercentageStakeHeld DECIMAL(9,4), IN IndividualOrNonIndividual VARCHAR(500))
BEGIN
    IF EXISTS (SELECT 1 FROM dbo.AppBeneficialOwner t WHERE t.ApplicationId = ApplicationId AND t.NameOfBeneficialOwner <=> NameOfBeneficialOwner) THEN
        UPDATE dbo.AppBeneficialOwner t SET t.MethodOfControl = MethodOfControl, t.CountryOfIncorporation = CountryOfIncorporation, t.PercentageStakeHeld = PercentageStakeHeld, t.IndividualOrNonIndividual = IndividualOrNonIndividual WHERE t.ApplicationId = ApplicationId AND t.NameOfBeneficialOwner <=> NameOfBeneficialOwner;
    ELSE
        INSERT INTO dbo.AppBeneficialOwner (ApplicationId, NameOfBeneficialOwner, MethodOfControl, CountryOfIncorporation, PercentageStakeHeld, IndividualOrNonIndividual) VALUES (ApplicationId, NameOfBeneficialOwner, MethodOfControl, CountryOfIncorporation, PercentageStakeHeld, IndividualOrNonIndividual);
    END IF;
END //

CREATE PROCEDURE dbo.UpdateBeneficialOwners(IN ApplicationId VARCHAR(50), IN NameOfBeneficialOwner VARCHAR(500), IN MethodOfControl VARCHAR(1000), IN CountryOfIncorporation VARCHAR(10), IN PercentageStakeHeld DECIMAL(9,4), IN IndividualOrNonIndividual VARCHAR(500))
BEGIN
    CALL dbo.UpsertBeneficialOwners(ApplicationId, NameOfBeneficialOwner, MethodOfControl, CountryOfIncorporation, PercentageStakeHeld, IndividualOrNonIndividual);
END //

CREATE PROCEDURE dbo.UpsertManagers(IN ApplicationId VARCHAR(50), IN NameOfEntity VARCHAR(500), IN TypeOfEntity VARCHAR(500), IN Country VARCHAR(10), IN TelephoneNumber VARCHAR(500), IN FaxNumber VARCHAR(500), IN EmailId VARCHAR(500))
BEGIN
    IF EXISTS (SELECT 1 FROM dbo.AppManager t WHERE t.ApplicationId = ApplicationId AND t.NameOfEntity <=> NameOfEntity) THEN
        UPDATE dbo.AppManager t SET t.TypeOfEntity = TypeOfEntity, t.Country = Country, t.TelephoneNumber = TelephoneNumber, t.FaxNumber = FaxNumber, t.EmailId = EmailId WHERE t.ApplicationId = ApplicationId AND t.NameOfEntity <=> NameOfEntity;
    ELSE
        INSERT INTO dbo.AppManager (ApplicationId, NameOfEntity, TypeOfEntity, Country, TelephoneNumber, FaxNumber, EmailId) VALUES (ApplicationId, NameOfEntity, TypeOfEntity, Country, TelephoneNumber, FaxNumber, EmailId);
    END IF;
END //

CREATE PROCEDURE dbo.UpdateManagers(IN ApplicationId VARCHAR(50), IN NameOfEntity VARCHAR(500), IN TypeOfEntity VARCHAR(500), IN Country VARCHAR(10), IN TelephoneNumber VARCHAR(500), IN FaxNumber VARCHAR(500), IN EmailId VARCHAR(500))
BEGIN
    CALL dbo.UpsertManagers(ApplicationId, NameOfEntity, TypeOfEntity, Country, TelephoneNumber, FaxNumber, EmailId);
END //


-- ---------------------------------------------------------------- rows of their own

-- Telephone/fax rows by type: registered, office, indianOffice, registeredFax, officeFax, indianOfficeFax.
CREATE PROCEDURE dbo.Upsert_ContactInfo(IN ApplicationId VARCHAR(50), IN type VARCHAR(30), IN CountryCode VARCHAR(10), IN AreaCode VARCHAR(20), IN Number VARCHAR(50))
BEGIN
    INSERT INTO dbo.AppContactInfo (ApplicationId, Type, CountryCode, AreaCode, Number) VALUES (ApplicationId, type, CountryCode, AreaCode, Number)
    ON DUPLICATE KEY UPDATE CountryCode = VALUES(CountryCode), AreaCode = VALUES(AreaCode), Number = VALUES(Number);
END //

CREATE PROCEDURE dbo.Update_ContactInfo(IN ApplicationId VARCHAR(50), IN Type VARCHAR(30), IN CountryCode VARCHAR(10), IN AreaCode VARCHAR(20), IN Number VARCHAR(50))
BEGIN
    CALL dbo.Upsert_ContactInfo(ApplicationId, Type, CountryCode, AreaCode, Number);
END //

CREATE PROCEDURE dbo.DeleteFvciInformationOfSaSmFvciApplicant(IN ApplicationId VARCHAR(50))
BEGIN
    DELETE t FROM dbo.AppInformationOfSaSmFvciApplicant t WHERE t.ApplicationId = ApplicationId;
END //

-- A signatory is known by its details text; returns its id.
CREATE PROCEDURE dbo.UpsertSignatory(IN ApplicationId VARCHAR(50), IN Details VARCHAR(2000), OUT SignatoryId INT)
BEGIN
    SET SignatoryId = (SELECT s.SignatoryId FROM dbo.AppSignatory s WHERE s.ApplicationId = ApplicationId AND s.Details <=> Details
                       ORDER BY s.SignatoryId LIMIT 1);
    IF SignatoryId IS NULL THEN
        INSERT INTO dbo.AppSignatory (ApplicationId, Details) VALUES (ApplicationId, Details);
        SET SignatoryId = LAST_INSERT_ID();
    ELSE
        UPDATE dbo.AppSignatory s SET s.UpdatedAt = NOW(6) WHERE s.SignatoryId = SignatoryId;
    END IF;
END //

CREATE PROCEDURE dbo.UpdateSignatory(IN ApplicationId VARCHAR(50), IN Details VARCHAR(2000))
BEGIN
    CALL dbo.UpsertSignatory(ApplicationId, Details, @hiss4_unused_signatory_id);
END //

-- An owner is known by its name and address within its signatory.
CREATE PROCEDURE dbo.UpsertOwnerDetails(IN SignatoryId INT, IN NameAddressOfBo VARCHAR(500), IN DateOfBirthOfBo DATETIME,
    IN TaxResidencyJuridiction VARCHAR(10), IN Nationality VARCHAR(10), IN ActingAloneOrMoreNaturalPerson VARCHAR(500),
    IN BoGroupPercentageShareHolding VARCHAR(50), IN IdentityDocument VARCHAR(100))
BEGIN
    IF EXISTS (SELECT 1 FROM dbo.AppOwnerDetails o WHERE o.SignatoryId = SignatoryId AND o.NameAddressOfBo <=> NameAddressOfBo) THEN
        UPDATE dbo.AppOwnerDetails o SET o.DateOfBirthOfBo = DateOfBirthOfBo, o.TaxResidencyJuridiction = TaxResidencyJuridiction,
            o.Nationality = Nationality, o.ActingAloneOrMoreNaturalPerson = ActingAloneOrMoreNaturalPerson,
            o.BoGroupPercentageShareHolding = BoGroupPercentageShareHolding, o.IdentityDocument = IdentityDocument
        WHERE o.SignatoryId = SignatoryId AND o.NameAddressOfBo <=> NameAddressOfBo;
    ELSE
        INSERT INTO dbo.AppOwnerDetails (SignatoryId, NameAddressOfBo, DateOfBirthOfBo, TaxResidencyJuridiction, Nationality,
            ActingAloneOrMoreNaturalPerson, BoGroupPercentageShareHolding, IdentityDocument)
        VALUES (SignatoryId, NameAddressOfBo, DateOfBirthOfBo, TaxResidencyJuridiction, Nationality,
            ActingAloneOrMoreNaturalPerson, BoGroupPercentageShareHolding, IdentityDocument);
    END IF;
END //

-- The update passes no signatory id nor owner name: the owner is the one with this identity document under the
-- signatory written last (UpdateSignatory runs just before for each signatory).
CREATE PROCEDURE dbo.UpdateOwnerDetailsBySignatoryId(IN ApplicationId VARCHAR(50), IN DateOfBirthOfBo DATETIME,
    IN TaxResidencyJuridiction VARCHAR(10), IN Nationality VARCHAR(10), IN ActingAloneOrMoreNaturalPerson VARCHAR(500),
    IN BoGroupPercentageShareHolding VARCHAR(50), IN IdentityDocument VARCHAR(100))
BEGIN
    DECLARE sid INT DEFAULT (SELECT s.SignatoryId FROM dbo.AppSignatory s WHERE s.ApplicationId = ApplicationId
                             ORDER BY s.UpdatedAt DESC, s.SignatoryId DESC LIMIT 1);
    IF sid IS NOT NULL THEN
        IF EXISTS (SELECT 1 FROM dbo.AppOwnerDetails o WHERE o.SignatoryId = sid AND o.IdentityDocument <=> IdentityDocument) THEN
            UPDATE dbo.AppOwnerDetails o SET o.DateOfBirthOfBo = DateOfBirthOfBo, o.TaxResidencyJuridiction = TaxResidencyJuridiction,
                o.Nationality = Nationality, o.ActingAloneOrMoreNaturalPerson = ActingAloneOrMoreNaturalPerson,
                o.BoGroupPercentageShareHolding = BoGroupPercentageShareHolding
            WHERE o.SignatoryId = sid AND o.IdentityDocument <=> IdentityDocument;
        ELSE
            INSERT INTO dbo.AppOwnerDetails (SignatoryId, DateOfBirthOfBo, TaxResidencyJuridiction, Nationality,
                ActingAloneOrMoreNaturalPerson, BoGroupPercentageShareHolding, IdentityDocument)
            VALUES (sid, DateOfBirthOfBo, TaxResidencyJuridiction, Nationality,
                ActingAloneOrMoreNaturalPerson, BoGroupPercentageShareHolding, IdentityDocument);
        END IF;
    END IF;
END //

-- ---------------------------------------------------------------- read back (FVCI28Web_getApplication_sp)
-- Each section comes back as one JSON column that the C# reads into its section type (see
-- ApplicationRepository.Json.cs); nested JSON is passed through JSON_QUERY(x, '$') so it stays JSON.

CREATE FUNCTION dbo.AppJsonList(csv VARCHAR(2000) CHARACTER SET utf8mb4) RETURNS LONGTEXT CHARACTER SET utf8mb4
BEGIN
    IF csv IS NULL THEN RETURN NULL; END IF;
    RETURN CONCAT('[', IF(csv = '', '', CONCAT('"', REPLACE(REPLACE(REPLACE(csv, '\\', '\\\\'), '"', '\\"'), ',', '","'), '"')), ']');
END //

CREATE FUNCTION dbo.AppJsonContact(app VARCHAR(50) CHARACTER SET utf8mb4, kind VARCHAR(30) CHARACTER SET utf8mb4) RETURNS LONGTEXT CHARACTER SET utf8mb4
BEGIN
    RETURN (SELECT JSON_OBJECT('CountryCode', JSON_QUERY(dbo.AppCountry(t.CountryCode), '$'), 'AreaCode', t.AreaCode, 'Number', t.Number)
            FROM dbo.AppContactInfo t WHERE t.ApplicationId = app AND t.Type = kind);
END //

CREATE FUNCTION dbo.AppJsonOtherName(app VARCHAR(50) CHARACTER SET utf8mb4) RETURNS LONGTEXT CHARACTER SET utf8mb4
BEGIN
    RETURN (SELECT JSON_OBJECT('OtherNameRadio', t.OtherNameRadio, 'OtherNameField', t.OtherNameField)
            FROM dbo.AppApplicantOtherName t WHERE t.ApplicationId = app);
END //

CREATE FUNCTION dbo.AppJsonApplicantType(app VARCHAR(50) CHARACTER SET utf8mb4) RETURNS LONGTEXT CHARACTER SET utf8mb4
BEGIN
    RETURN (SELECT JSON_OBJECT('ApplicantTypeName', t.ApplicantTypeName, 'ApplicantTypeOtherEntity', t.ApplicantTypeOtherEntity)
            FROM dbo.AppApplicantType t WHERE t.ApplicationId = app);
END //

CREATE FUNCTION dbo.AppJsonComplianceOfficer(app VARCHAR(50) CHARACTER SET utf8mb4) RETURNS LONGTEXT CHARACTER SET utf8mb4
BEGIN
    RETURN (SELECT JSON_OBJECT('ComplianceOfficerInfoName', t.ComplianceOfficerInfoName, 'ComplianceOfficerInfoJob', t.ComplianceOfficerInfoJob,
                'ComplianceOfficerInfoMobile', t.ComplianceOfficerInfoMobile, 'ComplianceOfficerInfoFax', t.ComplianceOfficerInfoFax,
                'ComplianceOfficerInfoEmail', t.ComplianceOfficerInfoEmail)
            FROM dbo.AppComplianceOfficerInfo t WHERE t.ApplicationId = app);
END //

CREATE FUNCTION dbo.AppJsonContactDetails(app VARCHAR(50) CHARACTER SET utf8mb4) RETURNS LONGTEXT CHARACTER SET utf8mb4
BEGIN
    IF NOT EXISTS (SELECT 1 FROM dbo.AppContactDetails t WHERE t.ApplicationId = app)
       AND NOT EXISTS (SELECT 1 FROM dbo.AppContactInfo t WHERE t.ApplicationId = app) THEN
        RETURN NULL;
    END IF;
    RETURN (SELECT JSON_OBJECT(
                'registered', JSON_QUERY(dbo.AppJsonContact(app, 'registered'), '$'),
                'office', JSON_QUERY(dbo.AppJsonContact(app, 'office'), '$'),
                'indianOffice', JSON_QUERY(dbo.AppJsonContact(app, 'indianOffice'), '$'),
                'registeredFax', JSON_QUERY(dbo.AppJsonContact(app, 'registeredFax'), '$'),
                'officeFax', JSON_QUERY(dbo.AppJsonContact(app, 'officeFax'), '$'),
                'indianOfficeFax', JSON_QUERY(dbo.AppJsonContact(app, 'indianOfficeFax'), '$'),
                'MobileNumber', (SELECT t.MobileNumber FROM dbo.AppContactDetails t WHERE t.ApplicationId = app),
                'EmailId', (SELECT t.EmailId FROM dbo.AppContactDetails t WHERE t.ApplicationId = app),
                'Website', (SELECT t.Website FROM dbo.AppContactDetails t WHERE t.ApplicationId = app)));
END //

CREATE FUNCTION dbo.AppJsonIncome(app VARCHAR(50) CHARACTER SET utf8mb4) RETURNS LONGTEXT CHARACTER SET utf8mb4
BEGIN
    RETURN (SELECT JSON_OBJECT('BusinessCode', t.BusinessCode, 'AnnualIncome', t.AnnualIncome, 'AssetLess', t.AssetLess,
                'AsOnDate', t.AsOnDate, 'IncomeSource', JSON_QUERY(dbo.AppJsonList(t.IncomeSource), '$'))
            FROM dbo.AppIncomeDetails t WHERE t.ApplicationId = app);
END //

CREATE FUNCTION dbo.AppJsonManagingOfficial(id INT) RETURNS LONGTEXT CHARACTER SET utf8mb4
BEGIN
    RETURN (SELECT JSON_OBJECT('GovernmentIdNumber', t.GovernmentIdNumber, 'NameAndAddress', t.NameAndAddress, 'DateOfBirth', t.DateOfBirth,
                'TaxResidencyJurisdiction', JSON_QUERY(dbo.AppCountry(t.TaxResidencyJurisdiction), '$'),
                'Nationality', JSON_QUERY(dbo.AppCountry(t.Nationality), '$'),
                'ActingAsGroupDetails', t.ActingAsGroupDetails, 'BoGroupShareholding', t.BoGroupShareholding)
            FROM dbo.AppManagingOfficial t WHERE t.Id = id);
END //

CREATE FUNCTION dbo.AppJsonManager(t_NameOfEntity VARCHAR(300) CHARACTER SET utf8mb4, t_TypeOfEntity VARCHAR(100) CHARACTER SET utf8mb4, t_Country VARCHAR(10) CHARACTER SET utf8mb4,
    t_TelephoneNumber VARCHAR(50) CHARACTER SET utf8mb4, t_FaxNumber VARCHAR(50) CHARACTER SET utf8mb4, t_EmailId VARCHAR(200) CHARACTER SET utf8mb4) RETURNS LONGTEXT CHARACTER SET utf8mb4
BEGIN
    RETURN JSON_OBJECT('NameOfEntity', t_NameOfEntity, 'TypeOfEntity', t_TypeOfEntity, 'Country', JSON_QUERY(dbo.AppCountry(t_Country), '$'),
        'TelephoneNumber', t_TelephoneNumber, 'FaxNumber', t_FaxNumber, 'EmailId', t_EmailId);
END //

CREATE FUNCTION dbo.AppJsonSignatory(id INT) RETURNS LONGTEXT CHARACTER SET utf8mb4
BEGIN
    RETURN (SELECT JSON_OBJECT('Details', JSON_QUERY(dbo.AppJsonList(s.Details), '$'),
                'OwnerDetails', JSON_QUERY(COALESCE((SELECT JSON_ARRAYAGG(JSON_OBJECT('NameAddressOfBo', o.NameAddressOfBo,
                        'DateOfBirthOfBo', o.DateOfBirthOfBo,
                        'TaxResidencyJuridiction', JSON_QUERY(dbo.AppCountry(o.TaxResidencyJuridiction), '$'),
                        'Nationality', JSON_QUERY(dbo.AppCountry(o.Nationality), '$'),
                        'ActingAloneOrMoreNaturalPerson', o.ActingAloneOrMoreNaturalPerson,
                        'BoGroupPercentageShareHolding', o.BoGroupPercentageShareHolding, 'IdentityDocument', o.IdentityDocument) ORDER BY o.Id)
                    FROM dbo.AppOwnerDetails o WHERE o.SignatoryId = s.SignatoryId), JSON_ARRAY()), '$'))
            FROM dbo.AppSignatory s WHERE s.SignatoryId = id);
END //

CREATE FUNCTION dbo.AppJsonSaSm(id INT) RETURNS LONGTEXT CHARACTER SET utf8mb4
BEGIN
    RETURN (SELECT JSON_OBJECT('Name', t.Name, 'RelationWithApplicant', t.RelationWithApplicant, 'Pan', t.Pan,
                'Nationatlity', JSON_QUERY(dbo.AppCountry(t.Nationatlity), '$'), 'DateOfBirth', t.DateOfBirth,
                'ResidentialAddress', t.ResidentialAddress, 'IdentityDocNumber', t.IdentityDocNumber)
            FROM dbo.AppInformationOfSaSmFvciApplicant t WHERE t.Id = id);
END //

CREATE FUNCTION dbo.AppJsonMaterialShareholder(id INT) RETURNS LONGTEXT CHARACTER SET utf8mb4
BEGIN
    RETURN (SELECT JSON_OBJECT('NameOfBeneficialOwner', t.NameOfBeneficialOwner, 'DirectIndirectStake', t.DirectIndirectStake,
                'NameOfEntities', t.NameOfEntities,
                'CountryOfIncorporationOrNationality', JSON_QUERY(dbo.AppCountry(t.CountryOfIncorporationOrNationality), '$'),
                'PercentageStakeHeld', t.PercentageStakeHeld, 'IndividualOrNonIndividual', t.IndividualOrNonIndividual)
            FROM dbo.AppMaterialShareholder t WHERE t.Id = id);
END //

CREATE FUNCTION dbo.AppJsonEkyc(app VARCHAR(50) CHARACTER SET utf8mb4) RETURNS LONGTEXT CHARACTER SET utf8mb4
BEGIN
    RETURN (SELECT JSON_OBJECT(
                'Name', e.Name, 'DateOfIncorporation', e.DateOfIncorporation, 'DateOfCommencement', e.DateOfCommencement,
                'PlaceOfIncorporation', e.PlaceOfIncorporation,
                'CountryOfIncorporation', JSON_QUERY(dbo.AppCountry(e.CountryOfIncorporation), '$'),
                'CountryCodeOfIncorporation', JSON_QUERY(dbo.AppCountry(e.CountryCodeOfIncorporation), '$'),
                'LegalForm', e.LegalForm, 'LEI', e.LEI, 'SameAsAbove', e.SameAsAbove, 'CommunicationAddress', e.CommunicationAddress,
                'ultimateBeneficialOwner', JSON_EXTRACT(dbo.AppFlag(e.UltimateBeneficialOwner), '$'), 'ultimateBeneficialOwnerHolding', e.UltimateBeneficialOwnerHolding,
                'beneficialOwnership', JSON_EXTRACT(dbo.AppFlag(e.BeneficialOwnership), '$'), 'proofOfIdentity', e.ProofOfIdentity, 'proofOfAddress', e.ProofOfAddress,
                'Date', e."Date", 'TypeOfEntity', e.TypeOfEntity, 'SelectedCity', e.SelectedCity,
                'PoliticallyExposed', e.PoliticallyExposed, 'RelatedToPoliticallyExposed', e.RelatedToPoliticallyExposed,
                'taxResidencyRows', JSON_QUERY(COALESCE((SELECT JSON_ARRAYAGG(JSON_OBJECT('TRCNo', t.TrcNo,
                        'Country', JSON_QUERY(dbo.AppCountry(t.Country), '$')) ORDER BY t.Id)
                    FROM dbo.AppTaxResidency t WHERE t.ApplicationId = app), JSON_ARRAY()), '$'),
                'applicantOtherName', JSON_QUERY(dbo.AppJsonOtherName(app), '$'),
                'registeredOffice', JSON_QUERY((SELECT JSON_OBJECT('RegisteredFlatNum', t.RegisteredFlatNum,
                        'RegisteredBuildingName', t.RegisteredBuildingName,
                        'RegisteredCountryName', JSON_QUERY(dbo.AppCountry(t.RegisteredCountryName), '$'),
                        'RegisteredRoadName', t.RegisteredRoadName, 'RegisteredAreaName', t.RegisteredAreaName,
                        'RegisteredTownName', t.RegisteredTownName, 'RegisteredZipName', t.RegisteredZipName,
                        'RegisteredStateName', t.RegisteredStateName, 'NotApplicableResidence', t.NotApplicableResidence)
                    FROM dbo.AppRegisteredOffice t WHERE t.ApplicationId = app), '$'),
                'foreignOffice', JSON_QUERY((SELECT JSON_OBJECT('ForeignFlatNum', t.ForeignFlatNum,
                        'ForeignBuildingName', t.ForeignBuildingName,
                        'ForeignCountryName', JSON_QUERY(dbo.AppCountry(t.ForeignCountryName), '$'),
                        'ForeignRoadName', t.ForeignRoadName, 'ForeignAreaName', t.ForeignAreaName,
                        'ForeignTownName', t.ForeignTownName, 'ForeignZipName', t.ForeignZipName,
                        'ForeignStateName', t.ForeignStateName, 'NotApplicableForeignOffice', t.NotApplicableForeignOffice)
                    FROM dbo.AppForeignOffice t WHERE t.ApplicationId = app), '$'),
                'officeInIndia', JSON_QUERY((SELECT JSON_OBJECT('OfficeInIndiaRadio', t.OfficeInIndiaRadio, 'IndianFlatNum', t.IndianFlatNum,
                        'IndianBuildingName', t.IndianBuildingName,
                        'IndianCountryName', JSON_QUERY(dbo.AppCountry(t.IndianCountryName), '$'),
                        'IndianRoadName', t.IndianRoadName, 'IndianAreaName', t.IndianAreaName,
                        'IndianTownName', t.IndianTownName, 'IndianZipName', t.IndianZipName,
                        'IndianStateName', t.IndianStateName, 'NotApplicableIndOffice', t.NotApplicableIndOffice)
                    FROM dbo.AppOfficeInIndia t WHERE t.ApplicationId = app), '$'),
                'contactDetails', JSON_QUERY(dbo.AppJsonContactDetails(app), '$'),
                'investmentManager', JSON_QUERY((SELECT dbo.AppJsonManager(t.NameOfEntity, t.TypeOfEntity, t.Country, t.TelephoneNumber,
                        t.FaxNumber, t.EmailId) FROM dbo.AppInvestmentManager t WHERE t.ApplicationId = app), '$'),
                'complianceOfficerInfo', JSON_QUERY(dbo.AppJsonComplianceOfficer(app), '$'),
                'applicantType', JSON_QUERY(dbo.AppJsonApplicantType(app), '$'),
                'incomeDetails', JSON_QUERY(dbo.AppJsonIncome(app), '$'),
                'managingOfficialRows', JSON_QUERY(COALESCE((SELECT JSON_ARRAYAGG(JSON_OBJECT('details',
                        JSON_QUERY(dbo.AppJsonManagingOfficial(t.Id), '$')) ORDER BY t.Id)
                    FROM dbo.AppManagingOfficial t WHERE t.ApplicationId = app), JSON_ARRAY()), '$'))
            FROM dbo.AppEkyc e WHERE e.ApplicationId = app);
END //

CREATE FUNCTION dbo.AppJsonRegistration(app VARCHAR(50) CHARACTER SET utf8mb4) RETURNS LONGTEXT CHARACTER SET utf8mb4
BEGIN
    IF NOT EXISTS (SELECT 1 FROM dbo.AppRegistrationForm r WHERE r.ApplicationId = app) THEN RETURN NULL; END IF;
    RETURN (SELECT JSON_OBJECT(
                'ProvidedValidForm', r.ProvidedValidForm, 'RegulatoryAuthorityName', r.RegulatoryAuthorityName,
                'RegulatoryAuthorityCountry', r.RegulatoryAuthorityCountry, 'RegulatoryAuthorityWebsite', r.RegulatoryAuthorityWebsite,
                'RegulatoryAuthorityRegNumber', r.RegulatoryAuthorityRegNumber, 'RegulatoryAuthorityCategory', r.RegulatoryAuthorityCategory,
                'DdpRegistrationNumber', r.DdpRegistrationNumber, 'CustodianRegistrationNumber', r.CustodianRegistrationNumber,
                'DpRegistrationNumber', r.DpRegistrationNumber, 'SelectedCity', r.SelectedCity, 'HasOtherEntity', r.HasOtherEntity,
                'OtherEntityDetails', r.OtherEntityDetails,
                'CustodianName', JSON_QUERY((SELECT JSON_OBJECT('Name', t.Name, 'Value', t.Value, 'RegistrationNumber', t.RegistrationNumber)
                    FROM dbo.AppCustodianInfo t WHERE t.ApplicationId = app), '$'),
                'DdpName', JSON_QUERY((SELECT JSON_OBJECT('Name', t.Name, 'Value', t.Value, 'RegistrationNumber', t.RegistrationNumber, 'DdpId', t.DdpId)
                    FROM dbo.AppDdpInfo t WHERE t.ApplicationId = app), '$'),
                'DpName', JSON_QUERY((SELECT JSON_OBJECT('Name', t.Name, 'Value', t.Value, 'RegistrationNumber', t.RegistrationNumber, 'DdpId', t.DdpId)
                    FROM dbo.AppDpInfo t WHERE t.ApplicationId = app), '$'),
                'DesignatedBank', JSON_QUERY((SELECT JSON_OBJECT('DesignatedBankAddress', t.DesignatedBankAddress,
                        'DesignatedBankName', JSON_QUERY((SELECT JSON_OBJECT('Name', n.Name, 'Value', n.Value, 'Address', n.Address)
                            FROM dbo.AppDesignatedBankName n WHERE n.ApplicationId = app), '$'))
                    FROM dbo.AppDesignatedBank t WHERE t.ApplicationId = app), '$'),
                'DisciplinaryHistory', JSON_QUERY((SELECT JSON_OBJECT('DisciplinaryHistoryRadio', t.DisciplinaryHistoryRadio,
                        'DisciplinaryHistoryText', t.DisciplinaryHistoryText)
                    FROM dbo.AppDisciplinaryHistory t WHERE t.ApplicationId = app), '$'),
                'HasPan', JSON_QUERY((SELECT JSON_OBJECT('HasPanRadio', t.HasPanRadio, 'HasPanNumber', t.HasPanNumber)
                    FROM dbo.AppHasPan t WHERE t.ApplicationId = app), '$'),
                'PriorAssociation', JSON_QUERY((SELECT JSON_OBJECT('PriorAssociationRadio', t.PriorAssociationRadio)
                    FROM dbo.AppPriorAssociation t WHERE t.ApplicationId = app), '$'),
                'PriorAssiciationRows', JSON_QUERY(COALESCE((SELECT JSON_ARRAYAGG(JSON_OBJECT('SebiRegNumber', t.SebiRegNumber,
                        'EntityName', t.EntityName, 'RegistrationType', t.RegistrationType,
                        'RegistrationPeriod', JSON_ARRAY(t.FromDate, t.ToDate)) ORDER BY t.Id)
                    FROM dbo.AppPriorAssociationRow t WHERE t.ApplicationId = app), JSON_ARRAY()), '$'),
                'ThroughGlobalCustodian', JSON_QUERY((SELECT JSON_OBJECT('ThroughGlobalCustodianRadio', t.ThroughGlobalCustodianRadio,
                        'ThroughGlobalCustodianName', t.ThroughGlobalCustodianName, 'ThroughGlobalCustodianAddress', t.ThroughGlobalCustodianAddress,
                        'ThroughGlobalCustodianRegistration', t.ThroughGlobalCustodianRegistration,
                        'ThroughGlobalCustodianCountry', JSON_QUERY(dbo.AppCountry(t.ThroughGlobalCustodianCountry), '$'))
                    FROM dbo.AppThroughGlobalCustodian t WHERE t.ApplicationId = app), '$'))
            FROM dbo.AppRegistrationForm r WHERE r.ApplicationId = app);
END //

CREATE FUNCTION dbo.AppJsonAnexture(app VARCHAR(50) CHARACTER SET utf8mb4) RETURNS LONGTEXT CHARACTER SET utf8mb4
BEGIN
    IF NOT EXISTS (SELECT 1 FROM dbo.AppAnextureForm a WHERE a.ApplicationId = app) THEN RETURN NULL; END IF;
    RETURN (SELECT JSON_OBJECT(
                'IntermediateMaterial', a.IntermediateMaterial, 'EntityHolding', a.EntityHolding, 'NoEntityHolding', a.NoEntityHolding,
                'BeneficialOwnership', a.BeneficialOwnership,
                'SeggregatedPortfolio', JSON_QUERY((SELECT JSON_OBJECT('SeggregatedPortfolioRadio', t.SeggregatedPortfolioRadio,
                        'SeggregatedPortfolioText', t.SeggregatedPortfolioText)
                    FROM dbo.AppSegregatedPortfolio t WHERE t.ApplicationId = app), '$'),
                'BankDeclaration', JSON_QUERY((SELECT JSON_OBJECT('BankDeclarationRadio', t.BankDeclarationRadio,
                        'BankDeclarationText', t.BankDeclarationText)
                    FROM dbo.AppBankDeclaration t WHERE t.ApplicationId = app), '$'),
                'ConsentIntermediary', JSON_QUERY((SELECT JSON_OBJECT('ConsentIntermediaryRadio', t.ConsentIntermediaryRadio,
                        'ConsentIntermediaryName', t.ConsentIntermediaryName, 'ConsentIntermediaryEmail1', t.ConsentIntermediaryEmail1,
                        'ConsentIntermediaryEmail2', t.ConsentIntermediaryEmail2, 'ConsentIntermediaryEmail3', t.ConsentIntermediaryEmail3,
                        'ConsentIntermediaryMobile', t.ConsentIntermediaryMobile)
                    FROM dbo.AppConsentIntermediary t WHERE t.ApplicationId = app), '$'),
                'InformationOfSaSmFvciApplicant', JSON_QUERY(COALESCE((SELECT JSON_ARRAYAGG(JSON_QUERY(dbo.AppJsonSaSm(t.Id), '$') ORDER BY t.Id)
                    FROM dbo.AppInformationOfSaSmFvciApplicant t WHERE t.ApplicationId = app), JSON_ARRAY()), '$'),
                'SignatoryRows', JSON_QUERY(COALESCE((SELECT JSON_ARRAYAGG(JSON_QUERY(dbo.AppJsonSignatory(s.SignatoryId), '$') ORDER BY s.SignatoryId)
                    FROM dbo.AppSignatory s WHERE s.ApplicationId = app), JSON_ARRAY()), '$'),
                'MaterialShareholderRows', JSON_QUERY(COALESCE((SELECT JSON_ARRAYAGG(JSON_QUERY(dbo.AppJsonMaterialShareholder(t.Id), '$') ORDER BY t.Id)
                    FROM dbo.AppMaterialShareholder t WHERE t.ApplicationId = app), JSON_ARRAY()), '$'))
            FROM dbo.AppAnextureForm a WHERE a.ApplicationId = app);
END //

-- Result sets in the order ApplicationRepository.GetApplicationByIdAsync reads them.
CREATE PROCEDURE dbo.FVCI28Web_getApplication_sp(IN applicationId VARCHAR(50))
BEGIN
    SELECT x.j FROM (SELECT dbo.AppJsonOtherName(applicationId) AS j) x WHERE x.j IS NOT NULL;
    SELECT x.j FROM (SELECT dbo.AppJsonApplicantType(applicationId) AS j) x WHERE x.j IS NOT NULL;
    SELECT x.j FROM (SELECT dbo.AppJsonComplianceOfficer(applicationId) AS j) x WHERE x.j IS NOT NULL;
    SELECT x.j FROM (SELECT dbo.AppJsonContactDetails(applicationId) AS j) x WHERE x.j IS NOT NULL;
    SELECT JSON_OBJECT('Name', t.Name, 'Value', t.Value, 'RegistrationNumber', t.RegistrationNumber) AS j
        FROM dbo.AppCustodianInfo t WHERE t.ApplicationId = applicationId;
    SELECT JSON_OBJECT('Name', t.Name, 'Value', t.Value, 'RegistrationNumber', t.RegistrationNumber, 'DdpId', t.DdpId) AS j
        FROM dbo.AppDdpInfo t WHERE t.ApplicationId = applicationId;
    SELECT JSON_OBJECT('DesignatedBankAddress', t.DesignatedBankAddress) AS j
        FROM dbo.AppDesignatedBank t WHERE t.ApplicationId = applicationId;
    SELECT JSON_OBJECT('Name', t.Name, 'Value', t.Value, 'Address', t.Address) AS j
        FROM dbo.AppDesignatedBankName t WHERE t.ApplicationId = applicationId;
    SELECT JSON_OBJECT('DisciplinaryHistoryRadio', t.DisciplinaryHistoryRadio, 'DisciplinaryHistoryText', t.DisciplinaryHistoryText) AS j
        FROM dbo.AppDisciplinaryHistory t WHERE t.ApplicationId = applicationId;
    SELECT JSON_OBJECT('Name', t.Name, 'Value', t.Value, 'RegistrationNumber', t.RegistrationNumber, 'DdpId', t.DdpId) AS j
        FROM dbo.AppDpInfo t WHERE t.ApplicationId = applicationId;
    SELECT JSON_OBJECT('HasPanRadio', t.HasPanRadio, 'HasPanNumber', t.HasPanNumber) AS j
        FROM dbo.AppHasPan t WHERE t.ApplicationId = applicationId;
    SELECT JSON_OBJECT('PriorAssociationRadio', t.PriorAssociationRadio) AS j
        FROM dbo.AppPriorAssociation t WHERE t.ApplicationId = applicationId;
    SELECT a.ApplicationId, a.UserId, a.FvciRegistrationNumber, a.CreatedAt, a.UpdatedAt, a.Status
        FROM Fvci.UserApplication a WHERE a.ApplicationId = applicationId;
    SELECT x.j FROM (SELECT dbo.AppJsonRegistration(applicationId) AS j) x WHERE x.j IS NOT NULL;
    SELECT a.ApplicationId, a.UserId, a.FvciRegistrationNumber, a.CreatedAt, a.UpdatedAt, a.Status
        FROM Fvci.UserApplication a WHERE a.ApplicationId = applicationId;
    SELECT dbo.AppJsonManagingOfficial(t.Id) AS j FROM dbo.AppManagingOfficial t WHERE t.ApplicationId = applicationId ORDER BY t.Id;
    SELECT JSON_OBJECT('details', JSON_QUERY(dbo.AppJsonManagingOfficial(t.Id), '$')) AS j
        FROM dbo.AppManagingOfficial t WHERE t.ApplicationId = applicationId ORDER BY t.Id;
    SELECT JSON_OBJECT('TRCNo', t.TrcNo, 'Country', JSON_QUERY(dbo.AppCountry(t.Country), '$')) AS j
        FROM dbo.AppTaxResidency t WHERE t.ApplicationId = applicationId ORDER BY t.Id;
    SELECT x.j FROM (SELECT dbo.AppJsonEkyc(applicationId) AS j) x WHERE x.j IS NOT NULL;
    SELECT dbo.AppJsonSaSm(t.Id) AS j FROM dbo.AppInformationOfSaSmFvciApplicant t WHERE t.ApplicationId = applicationId ORDER BY t.Id;
    SELECT dbo.AppJsonMaterialShareholder(t.Id) AS j FROM dbo.AppMaterialShareholder t WHERE t.ApplicationId = applicationId ORDER BY t.Id;
    SELECT JSON_OBJECT('NameOfBeneficialOwner', t.NameOfBeneficialOwner, 'MethodOfControl', t.MethodOfControl,
            'CountryOfIncorporation', JSON_QUERY(dbo.AppCountry(t.CountryOfIncorporation), '$'),
            'PercentageStakeHeld', t.PercentageStakeHeld, 'IndividualOrNonIndividual', t.IndividualOrNonIndividual) AS j
        FROM dbo.AppBeneficialOwner t WHERE t.ApplicationId = applicationId ORDER BY t.Id;
    SELECT JSON_OBJECT('Name', t.Name, 'Capacity', t.Capacity, 'Place', t.Place, 'Date', t."Date", 'NameOfSignatory', t.NameOfSignatory,
            'DesignationOfSignatory', t.DesignationOfSignatory, 'DateOfSignature', t.DateOfSignature, 'Signature', t.Signature) AS j
        FROM dbo.AppDeclarationAndUndertaking t WHERE t.ApplicationId = applicationId;
    SELECT x.j FROM (SELECT dbo.AppJsonAnexture(applicationId) AS j) x WHERE x.j IS NOT NULL;
    SELECT JSON_OBJECT('SeggregatedPortfolioRadio', t.SeggregatedPortfolioRadio, 'SeggregatedPortfolioText', t.SeggregatedPortfolioText) AS j
        FROM dbo.AppSegregatedPortfolio t WHERE t.ApplicationId = applicationId;
    SELECT JSON_OBJECT('BankDeclarationRadio', t.BankDeclarationRadio, 'BankDeclarationText', t.BankDeclarationText) AS j
        FROM dbo.AppBankDeclaration t WHERE t.ApplicationId = applicationId;
    SELECT JSON_OBJECT('ConsentIntermediaryRadio', t.ConsentIntermediaryRadio, 'ConsentIntermediaryName', t.ConsentIntermediaryName,
            'ConsentIntermediaryEmail1', t.ConsentIntermediaryEmail1, 'ConsentIntermediaryEmail2', t.ConsentIntermediaryEmail2,
            'ConsentIntermediaryEmail3', t.ConsentIntermediaryEmail3, 'ConsentIntermediaryMobile', t.ConsentIntermediaryMobile) AS j
        FROM dbo.AppConsentIntermediary t WHERE t.ApplicationId = applicationId;
    SELECT x.j FROM (SELECT dbo.AppJsonIncome(applicationId) AS j) x WHERE x.j IS NOT NULL;
    -- KYC documents are not kept by this form.
    SELECT CAST(NULL AS CHAR(50)) AS FvciApplicationId FROM DUAL WHERE 1 = 0;
    SELECT dbo.AppJsonManager(t.NameOfEntity, t.TypeOfEntity, t.Country, t.TelephoneNumber, t.FaxNumber, t.EmailId) AS j
        FROM dbo.AppManager t WHERE t.ApplicationId = applicationId ORDER BY t.Id;
    SELECT dbo.AppJsonSignatory(s.SignatoryId) AS j FROM dbo.AppSignatory s WHERE s.ApplicationId = applicationId ORDER BY s.SignatoryId;
END //

DELIMITER ;

-- FVCI draft workflow procedures (FvciApplicationRepository, ATSMasterRepository.GetPdfDataByApplicationIdAsync).
-- Parameter names equal the names the C# passes; columns always carry their table alias.
DELIMITER //

-- Creates (ApplicationId empty) or updates the caller's draft and stores each section sent as JSON;
-- a section left NULL keeps what is stored. Every one-row section gets its row, so the readers that
-- expect exactly one row find it. An FVCI applicant holds one application only. Returns the id.
CREATE PROCEDURE dbo.sp_SaveDraftFvciApplication(
    IN ApplicationId VARCHAR(50),
    IN UserId INT,
    IN RoleCode VARCHAR(20),
    IN KycDetailsJson LONGTEXT,
    IN KycLeiDetailsJson LONGTEXT,
    IN AddressDetailsJson LONGTEXT,
    IN TelephoneNumberDetailsJson LONGTEXT,
    IN FaxNumberDetailsJson LONGTEXT,
    IN ContactDetailsJson LONGTEXT,
    IN EkycBenificialOwnerDetailsJson LONGTEXT,
    IN OwnershipDetailsJson LONGTEXT,
    IN IncomeDetailsJson LONGTEXT,
    IN RegistrationDetailsJson LONGTEXT,
    IN BenificialOwnershipByControlJson LONGTEXT,
    IN BenificialOwnershipByControlBoDetailsJson LONGTEXT,
    IN InvestmentManagerDetailsJson LONGTEXT,
    IN ComplianceOfficerDetailsJson LONGTEXT,
    IN ComplianceOfficerEmailJson LONGTEXT,
    IN RegulatoryAuthorityDetailsJson LONGTEXT,
    IN GlobalCustodianDetailsJson LONGTEXT,
    IN IncidentsOfLawViolationJson LONGTEXT,
    IN IsBankJson LONGTEXT,
    IN kraPermissionJson LONGTEXT,
    IN InformationOfSaSmFvciApplicantJson LONGTEXT,
    IN InfoBasicOfOwnershipBoDetailsJson LONGTEXT,
    IN IndianMarketAssociansJson LONGTEXT,
    IN DeclarationUndertakingDetailsJson LONGTEXT,
    IN SubClassDetailsJson LONGTEXT)
BEGIN
    DECLARE appId INT DEFAULT NULL;
    DECLARE i INT DEFAULT 0;
    DECLARE subId INT;
    IF ApplicationId IS NULL OR ApplicationId = '' THEN
        IF RoleCode = 'FVCI' AND EXISTS (SELECT 1 FROM selvotec.draft_fvci_applications d WHERE d.user_id = UserId) THEN
            SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Already Form Exist you can''t create another';
        END IF;
        INSERT INTO selvotec.draft_fvci_applications (user_id) VALUES (UserId);
        SET appId = LAST_INSERT_ID();
        -- The same id names the application in Fvci.UserApplication (ApplicationRepository).
        BEGIN
            DECLARE CONTINUE HANDLER FOR 1146 BEGIN END;
            INSERT INTO Fvci.UserApplication (ApplicationId, UserId) VALUES (appId, UserId);
        END;
    ELSE
        SELECT d.application_id INTO appId FROM selvotec.draft_fvci_applications d
        WHERE d.application_id = ApplicationId AND d.user_id = UserId;
        IF appId IS NULL THEN
            SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'No draft application with this id for this user';
        END IF;
        UPDATE selvotec.draft_fvci_applications d SET d.updated_at = NOW() WHERE d.application_id = appId;
    END IF;

    IF KycDetailsJson IS NOT NULL THEN
        DELETE t FROM dbo.draft_fvci_kyc_details t WHERE t.application_id = appId;
        INSERT INTO dbo.draft_fvci_kyc_details (application_id, name, has_other_name, other_name, date_of_incorporation) SELECT appId, j.Name, j.HasOtherName, j.OtherName, j.DateOfIncorporation FROM JSON_TABLE(KycDetailsJson, '$' COLUMNS (Name VARCHAR(200) PATH '$.Name', HasOtherName BOOLEAN PATH '$.HasOtherName', OtherName VARCHAR(200) PATH '$.OtherName', DateOfIncorporation DATETIME PATH '$.DateOfIncorporation')) j;
    END IF;
    INSERT IGNORE INTO dbo.draft_fvci_kyc_details (application_id) VALUES (appId);
    IF KycLeiDetailsJson IS NOT NULL THEN
        DELETE t FROM dbo.draft_fvci_kyc_lei_details t WHERE t.application_id = appId;
        INSERT INTO dbo.draft_fvci_kyc_lei_details (application_id, seq, trc_number, country_of_tax_residence) SELECT appId, j.seq, j.TrcNumber, j.CountryOfTaxResidence FROM JSON_TABLE(KycLeiDetailsJson, '$[*]' COLUMNS (seq FOR ORDINALITY, TrcNumber VARCHAR(200) PATH '$.TrcNumber', CountryOfTaxResidence VARCHAR(200) PATH '$.CountryOfTaxResidence')) j;
    END IF;
    IF AddressDetailsJson IS NOT NULL THEN
        DELETE t FROM dbo.draft_fvci_address_details t WHERE t.application_id = appId;
        INSERT INTO dbo.draft_fvci_address_details (application_id, seq, flat_block_no, building_premises_village_name, road_street_lane_name, town_city_district, zip_code, country, perm_addr_country, nationality) SELECT appId, j.seq, j.FlatBlockNo, j.BuildingPremisesVillageName, j.RoadStreetLaneName, j.TownCityDistrict, j.ZipCode, j.Country, j.PermAddrCountry, j.Nationality FROM JSON_TABLE(AddressDetailsJson, '$[*]' COLUMNS (seq FOR ORDINALITY, FlatBlockNo VARCHAR(200) PATH '$.FlatBlockNo', BuildingPremisesVillageName VARCHAR(200) PATH '$.BuildingPremisesVillageName', RoadStreetLaneName VARCHAR(200) PATH '$.RoadStreetLaneName', TownCityDistrict VARCHAR(200) PATH '$.TownCityDistrict', ZipCode VARCHAR(200) PATH '$.ZipCode', Country VARCHAR(200) PATH '$.Country', PermAddrCountry VARCHAR(200) PATH '$.PermAddrCountry', Nationality VARCHAR(200) PATH '$.Nationality')) j;
    END IF;
    IF TelephoneNumberDetailsJson IS NOT NULL THEN
        DELETE t FROM dbo.draft_fvci_telephone_number_details t WHERE t.application_id = appId;
        INSERT INTO dbo.draft_fvci_telephone_number_details (application_id, seq, country_code, std_code, phone_number) SELECT appId, j.seq, j.CountryCode, j.StdCode, j.PhoneNumber FROM JSON_TABLE(TelephoneNumberDetailsJson, '$[*]' COLUMNS (seq FOR ORDINALITY, CountryCode VARCHAR(200) PATH '$.CountryCode', StdCode VARCHAR(200) PATH '$.StdCode', PhoneNumber VARCHAR(200) PATH '$.PhoneNumber')) j;
    END IF;
    IF FaxNumberDetailsJson IS NOT NULL THEN
        DELETE t FROM dbo.draft_fvci_fax_number_details t WHERE t.application_id = appId;
        INSERT INTO dbo.draft_fvci_fax_number_details (application_id, seq) SELECT appId, j.seq FROM JSON_TABLE(FaxNumberDetailsJson, '$[*]' COLUMNS (seq FOR ORDINALITY)) j;
    END IF;
    IF ContactDetailsJson IS NOT NULL THEN
        DELETE t FROM dbo.draft_fvci_contact_details t WHERE t.application_id = appId;
        INSERT INTO dbo.draft_fvci_contact_details (application_id, fax_number, website, mobile_number, email_id) SELECT appId, j.FaxNumber, j.Website, j.MobileNumber, j.EmailId FROM JSON_TABLE(ContactDetailsJson, '$' COLUMNS (FaxNumber VARCHAR(200) PATH '$.FaxNumber', Website VARCHAR(200) PATH '$.Website', MobileNumber VARCHAR(200) PATH '$.MobileNumber', EmailId VARCHAR(200) PATH '$.EmailId')) j;
    END IF;
    INSERT IGNORE INTO dbo.draft_fvci_contact_details (application_id) VALUES (appId);
    IF EkycBenificialOwnerDetailsJson IS NOT NULL THEN
        DELETE t FROM dbo.draft_fvci_ekyc_beneficial_owner_details t WHERE t.application_id = appId;
        INSERT INTO dbo.draft_fvci_ekyc_beneficial_owner_details (application_id, seq) SELECT appId, j.seq FROM JSON_TABLE(EkycBenificialOwnerDetailsJson, '$[*]' COLUMNS (seq FOR ORDINALITY)) j;
    END IF;
    IF OwnershipDetailsJson IS NOT NULL THEN
        DELETE t FROM dbo.draft_fvci_ownership_details t WHERE t.application_id = appId;
        INSERT INTO dbo.draft_fvci_ownership_details (application_id, is_no_entity_holding_gt, entity_holding) SELECT appId, j.IsNoEntityHoldingGt, j.EntityHolding FROM JSON_TABLE(OwnershipDetailsJson, '$' COLUMNS (IsNoEntityHoldingGt BOOLEAN PATH '$.IsNoEntityHoldingGt', EntityHolding INT PATH '$.EntityHolding')) j;
    END IF;
    INSERT IGNORE INTO dbo.draft_fvci_ownership_details (application_id) VALUES (appId);
    IF IncomeDetailsJson IS NOT NULL THEN
        DELETE t FROM dbo.draft_fvci_income_details t WHERE t.application_id = appId;
        INSERT INTO dbo.draft_fvci_income_details (application_id, source_of_income, code_of_business, gross_annual_income, net_worth, as_on_date) SELECT appId, JSON_QUERY(IncomeDetailsJson, '$.SourceOfIncome'), j.CodeOfBusiness, j.GrossAnnualIncome, j.NetWorth, j.AsOnDate FROM JSON_TABLE(IncomeDetailsJson, '$' COLUMNS (SourceOfIncome LONGTEXT PATH '$.SourceOfIncome', CodeOfBusiness VARCHAR(200) PATH '$.CodeOfBusiness', GrossAnnualIncome DECIMAL(20,4) PATH '$.GrossAnnualIncome', NetWorth DECIMAL(20,4) PATH '$.NetWorth', AsOnDate DATETIME PATH '$.AsOnDate')) j;
    END IF;
    INSERT IGNORE INTO dbo.draft_fvci_income_details (application_id) VALUES (appId);
    IF RegistrationDetailsJson IS NOT NULL THEN
        DELETE t FROM dbo.draft_fvci_registration_details t WHERE t.application_id = appId;
        INSERT INTO dbo.draft_fvci_registration_details (application_id, type_of_applicant, other_type_of_applicant, type_of_entity, is_provided_facta_crs_provided, is_coming_from_global_custodian, ddp_name, ddp_registration_number, custodian_name, custodian_registration_number, dp_name, dp_registration_number, bank_name, bank_address, is_associated_with_securities_market, does_hold_pan, pan_number, is_violated_law) SELECT appId, j.TypeOfApplicant, j.OtherTypeOfApplicant, j.TypeOfEntity, j.IsProvidedFactaCrsProvided, j.IsComingFromGlobalCustodian, j.DdpName, j.DdpRegistrationNumber, j.CustodianName, j.CustodianRegistrationNumber, j.DpName, j.DpRegistrationNumber, j.BankName, j.BankAddress, j.IsAssociatedWithSecuritiesMarket, j.DoesHoldPan, j.PanNumber, j.IsViolatedLaw FROM JSON_TABLE(RegistrationDetailsJson, '$' COLUMNS (TypeOfApplicant INT PATH '$.TypeOfApplicant', OtherTypeOfApplicant VARCHAR(200) PATH '$.OtherTypeOfApplicant', TypeOfEntity INT PATH '$.TypeOfEntity', IsProvidedFactaCrsProvided BOOLEAN PATH '$.IsProvidedFactaCrsProvided', IsComingFromGlobalCustodian BOOLEAN PATH '$.IsComingFromGlobalCustodian', DdpName VARCHAR(200) PATH '$.DdpName', DdpRegistrationNumber VARCHAR(200) PATH '$.DdpRegistrationNumber', CustodianName VARCHAR(200) PATH '$.CustodianName', CustodianRegistrationNumber VARCHAR(200) PATH '$.CustodianRegistrationNumber', DpName VARCHAR(200) PATH '$.DpName', DpRegistrationNumber VARCHAR(200) PATH '$.DpRegistrationNumber', BankName VARCHAR(200) PATH '$.BankName', BankAddress VARCHAR(200) PATH '$.BankAddress', IsAssociatedWithSecuritiesMarket BOOLEAN PATH '$.IsAssociatedWithSecuritiesMarket', DoesHoldPan BOOLEAN PATH '$.DoesHoldPan', PanNumber VARCHAR(200) PATH '$.PanNumber', IsViolatedLaw BOOLEAN PATH '$.IsViolatedLaw')) j;
    END IF;
    INSERT IGNORE INTO dbo.draft_fvci_registration_details (application_id) VALUES (appId);
    IF BenificialOwnershipByControlJson IS NOT NULL THEN
        DELETE t FROM dbo.draft_fvci_beneficial_ownership_by_control t WHERE t.application_id = appId;
        INSERT INTO dbo.draft_fvci_beneficial_ownership_by_control (application_id) SELECT appId FROM JSON_TABLE(BenificialOwnershipByControlJson, '$' COLUMNS (seq FOR ORDINALITY)) j;
    END IF;
    INSERT IGNORE INTO dbo.draft_fvci_beneficial_ownership_by_control (application_id) VALUES (appId);
    IF BenificialOwnershipByControlBoDetailsJson IS NOT NULL THEN
        DELETE t FROM dbo.draft_fvci_beneficial_ownership_by_control_bo t WHERE t.application_id = appId;
        INSERT INTO dbo.draft_fvci_beneficial_ownership_by_control_bo (application_id, seq, name_of_bo, method_of_control, country, control_percentage, is_individual) SELECT appId, j.seq, j.NameOfBo, j.MethodOfControl, j.Country, j.ControlPercentage, j.IsIndividual FROM JSON_TABLE(BenificialOwnershipByControlBoDetailsJson, '$[*]' COLUMNS (seq FOR ORDINALITY, NameOfBo VARCHAR(200) PATH '$.NameOfBo', MethodOfControl VARCHAR(200) PATH '$.MethodOfControl', Country VARCHAR(200) PATH '$.Country', ControlPercentage DECIMAL(20,4) PATH '$.ControlPercentage', IsIndividual BOOLEAN PATH '$.IsIndividual')) j;
    END IF;
    IF InvestmentManagerDetailsJson IS NOT NULL THEN
        DELETE t FROM dbo.draft_fvci_investment_manager_details t WHERE t.application_id = appId;
        INSERT INTO dbo.draft_fvci_investment_manager_details (application_id) SELECT appId FROM JSON_TABLE(InvestmentManagerDetailsJson, '$' COLUMNS (seq FOR ORDINALITY)) j;
    END IF;
    INSERT IGNORE INTO dbo.draft_fvci_investment_manager_details (application_id) VALUES (appId);
    IF ComplianceOfficerDetailsJson IS NOT NULL THEN
        DELETE t FROM dbo.draft_fvci_compliance_officer_details t WHERE t.application_id = appId;
        INSERT INTO dbo.draft_fvci_compliance_officer_details (application_id, name, job_title, phone_number, status) SELECT appId, j.Name, j.JobTitle, j.PhoneNumber, j.Status FROM JSON_TABLE(ComplianceOfficerDetailsJson, '$' COLUMNS (Name VARCHAR(200) PATH '$.Name', JobTitle VARCHAR(200) PATH '$.JobTitle', PhoneNumber VARCHAR(200) PATH '$.PhoneNumber', Status INT PATH '$.Status')) j;
    END IF;
    INSERT IGNORE INTO dbo.draft_fvci_compliance_officer_details (application_id) VALUES (appId);
    IF ComplianceOfficerEmailJson IS NOT NULL THEN
        DELETE t FROM dbo.draft_fvci_compliance_officer_email t WHERE t.application_id = appId;
        INSERT INTO dbo.draft_fvci_compliance_officer_email (application_id, email, status) SELECT appId, j.Email, j.Status FROM JSON_TABLE(ComplianceOfficerEmailJson, '$' COLUMNS (Email VARCHAR(200) PATH '$.Email', Status INT PATH '$.Status')) j;
    END IF;
    INSERT IGNORE INTO dbo.draft_fvci_compliance_officer_email (application_id) VALUES (appId);
    IF RegulatoryAuthorityDetailsJson IS NOT NULL THEN
        DELETE t FROM dbo.draft_fvci_regulatory_authority_details t WHERE t.application_id = appId;
        INSERT INTO dbo.draft_fvci_regulatory_authority_details (application_id, regulatory_authority_name, regulatory_authority_country, regulatory_authority_website, regulatory_authority_reg_number, regulatory_authority_category) SELECT appId, j.RegulatoryAuthorityName, j.RegulatoryAuthorityCountry, j.RegulatoryAuthorityWebsite, j.RegulatoryAuthorityRegNumber, j.RegulatoryAuthorityCategory FROM JSON_TABLE(RegulatoryAuthorityDetailsJson, '$' COLUMNS (RegulatoryAuthorityName VARCHAR(200) PATH '$.RegulatoryAuthorityName', RegulatoryAuthorityCountry VARCHAR(200) PATH '$.RegulatoryAuthorityCountry', RegulatoryAuthorityWebsite VARCHAR(200) PATH '$.RegulatoryAuthorityWebsite', RegulatoryAuthorityRegNumber VARCHAR(200) PATH '$.RegulatoryAuthorityRegNumber', RegulatoryAuthorityCategory VARCHAR(200) PATH '$.RegulatoryAuthorityCategory')) j;
    END IF;
    INSERT IGNORE INTO dbo.draft_fvci_regulatory_authority_details (application_id) VALUES (appId);
    IF GlobalCustodianDetailsJson IS NOT NULL THEN
        DELETE t FROM dbo.draft_fvci_global_custodian_details t WHERE t.application_id = appId;
        INSERT INTO dbo.draft_fvci_global_custodian_details (application_id, name, country, registration_number, address) SELECT appId, j.Name, j.Country, j.RegistrationNumber, j.Address FROM JSON_TABLE(GlobalCustodianDetailsJson, '$' COLUMNS (Name VARCHAR(200) PATH '$.Name', Country VARCHAR(200) PATH '$.Country', RegistrationNumber VARCHAR(200) PATH '$.RegistrationNumber', Address TEXT PATH '$.Address')) j;
    END IF;
    INSERT IGNORE INTO dbo.draft_fvci_global_custodian_details (application_id) VALUES (appId);
    IF IncidentsOfLawViolationJson IS NOT NULL THEN
        DELETE t FROM dbo.draft_fvci_incidents_of_law_violation t WHERE t.application_id = appId;
        INSERT INTO dbo.draft_fvci_incidents_of_law_violation (application_id, description) SELECT appId, j.Description FROM JSON_TABLE(IncidentsOfLawViolationJson, '$' COLUMNS (Description TEXT PATH '$.Description')) j;
    END IF;
    INSERT IGNORE INTO dbo.draft_fvci_incidents_of_law_violation (application_id) VALUES (appId);
    IF IsBankJson IS NOT NULL THEN
        DELETE t FROM dbo.draft_fvci_is_bank t WHERE t.application_id = appId;
        INSERT INTO dbo.draft_fvci_is_bank (application_id, is_bank, name_of_bank, have_office_in_india) SELECT appId, j.IsBank, j.NameOfBank, j.HaveOfficeInIndia FROM JSON_TABLE(IsBankJson, '$' COLUMNS (IsBank BOOLEAN PATH '$.IsBank', NameOfBank VARCHAR(200) PATH '$.NameOfBank', HaveOfficeInIndia BOOLEAN PATH '$.HaveOfficeInIndia')) j;
    END IF;
    INSERT IGNORE INTO dbo.draft_fvci_is_bank (application_id) VALUES (appId);
    IF kraPermissionJson IS NOT NULL THEN
        DELETE t FROM dbo.draft_fvci_kra_permission t WHERE t.application_id = appId;
        INSERT INTO dbo.draft_fvci_kra_permission (application_id, is_kra_required, name_of_fvci_representative, email1, email2, email3, phone_number) SELECT appId, j.IsKraRequired, j.NameOfFvciRepresentative, j.Email1, j.Email2, j.Email3, j.PhoneNumber FROM JSON_TABLE(kraPermissionJson, '$' COLUMNS (IsKraRequired BOOLEAN PATH '$.IsKraRequired', NameOfFvciRepresentative VARCHAR(200) PATH '$.NameOfFvciRepresentative', Email1 VARCHAR(200) PATH '$.Email1', Email2 VARCHAR(200) PATH '$.Email2', Email3 VARCHAR(200) PATH '$.Email3', PhoneNumber VARCHAR(200) PATH '$.PhoneNumber')) j;
    END IF;
    INSERT IGNORE INTO dbo.draft_fvci_kra_permission (application_id) VALUES (appId);
    IF InformationOfSaSmFvciApplicantJson IS NOT NULL THEN
        DELETE t FROM dbo.draft_fvci_sasm_details t WHERE t.application_id = appId;
        INSERT INTO dbo.draft_fvci_sasm_details (application_id, seq) SELECT appId, j.seq FROM JSON_TABLE(InformationOfSaSmFvciApplicantJson, '$[*]' COLUMNS (seq FOR ORDINALITY)) j;
    END IF;
    IF InfoBasicOfOwnershipBoDetailsJson IS NOT NULL THEN
        DELETE t FROM dbo.draft_fvci_basis_of_ownership_bo t WHERE t.application_id = appId;
        INSERT INTO dbo.draft_fvci_basis_of_ownership_bo (application_id, seq, name_of_bo, stake, name_of_entity, country, stake_percentage, is_individual) SELECT appId, j.seq, j.NameOfBo, j.Stake, j.NameOfEntity, j.Country, j.StakePercentage, j.IsIndividual FROM JSON_TABLE(InfoBasicOfOwnershipBoDetailsJson, '$[*]' COLUMNS (seq FOR ORDINALITY, NameOfBo VARCHAR(200) PATH '$.NameOfBo', Stake VARCHAR(200) PATH '$.Stake', NameOfEntity VARCHAR(200) PATH '$.NameOfEntity', Country VARCHAR(200) PATH '$.Country', StakePercentage DECIMAL(20,4) PATH '$.StakePercentage', IsIndividual BOOLEAN PATH '$.IsIndividual')) j;
    END IF;
    IF IndianMarketAssociansJson IS NOT NULL THEN
        DELETE t FROM dbo.draft_fvci_indian_market_associans t WHERE t.application_id = appId;
        INSERT INTO dbo.draft_fvci_indian_market_associans (application_id, seq, name, associated_as, registration_number, period_of_registration) SELECT appId, j.seq, j.Name, j.AssociatedAs, j.RegistrationNumber, j.PeriodOfRegistration FROM JSON_TABLE(IndianMarketAssociansJson, '$[*]' COLUMNS (seq FOR ORDINALITY, Name VARCHAR(200) PATH '$.Name', AssociatedAs VARCHAR(200) PATH '$.AssociatedAs', RegistrationNumber VARCHAR(200) PATH '$.RegistrationNumber', PeriodOfRegistration VARCHAR(200) PATH '$.PeriodOfRegistration')) j;
    END IF;
    IF DeclarationUndertakingDetailsJson IS NOT NULL THEN
        DELETE t FROM dbo.draft_fvci_declaration_undertaking t WHERE t.application_id = appId;
        INSERT INTO dbo.draft_fvci_declaration_undertaking (application_id, name, capacity, date, place, name_of_signatory, designation_of_signatory, date_of_signature, signature) SELECT appId, j.Name, j.Capacity, j.Date, j.Place, j.NameOfSignatory, j.DesignationOfSignatory, j.DateOfSignature, j.Signature FROM JSON_TABLE(DeclarationUndertakingDetailsJson, '$' COLUMNS (Name VARCHAR(200) PATH '$.Name', Capacity VARCHAR(200) PATH '$.Capacity', Date DATETIME PATH '$.Date', Place VARCHAR(200) PATH '$.Place', NameOfSignatory VARCHAR(200) PATH '$.NameOfSignatory', DesignationOfSignatory VARCHAR(200) PATH '$.DesignationOfSignatory', DateOfSignature DATETIME PATH '$.DateOfSignature', Signature TEXT PATH '$.Signature')) j;
    END IF;
    INSERT IGNORE INTO dbo.draft_fvci_declaration_undertaking (application_id) VALUES (appId);
    IF SubClassDetailsJson IS NOT NULL THEN
        DELETE o FROM dbo.draft_fvci_sub_class_benificial_owner_details o
            JOIN dbo.draft_fvci_sub_class_details s ON s.id = o.fvci_sub_class_details_id
        WHERE s.fvci_application_id = appId;
        DELETE s FROM dbo.draft_fvci_sub_class_details s WHERE s.fvci_application_id = appId;
        WHILE i < JSON_LENGTH(SubClassDetailsJson) DO
            INSERT INTO dbo.draft_fvci_sub_class_details (fvci_application_id, name)
            VALUES (appId, JSON_VALUE(SubClassDetailsJson, CONCAT('$[', i, '].Name')));
            SET subId = LAST_INSERT_ID();
            INSERT INTO dbo.draft_fvci_sub_class_benificial_owner_details (fvci_sub_class_details_id, name,
                relationship_with_applicant, pan, nationality, date_of_birth, residential_address,
                government_doc_identity_number, status)
            SELECT subId, j.Name, j.RelationshipWithApplicant, j.Pan, j.Nationality, j.DateOfBirth,
                j.ResidentialAddress, j.GovernmentDocIdentityNumber, j.Status
            FROM JSON_TABLE(COALESCE(JSON_QUERY(SubClassDetailsJson, CONCAT('$[', i, '].SubClassBenificialOwnerDetails')), '[]'),
                '$[*]' COLUMNS (Name VARCHAR(200) PATH '$.Name', RelationshipWithApplicant VARCHAR(200) PATH '$.RelationshipWithApplicant',
                    Pan VARCHAR(20) PATH '$.Pan', Nationality VARCHAR(100) PATH '$.Nationality', DateOfBirth DATETIME PATH '$.DateOfBirth',
                    ResidentialAddress TEXT PATH '$.ResidentialAddress', GovernmentDocIdentityNumber VARCHAR(100) PATH '$.GovernmentDocIdentityNumber',
                    Status INT PATH '$.Status')) j;
            SET i = i + 1;
        END WHILE;
    END IF;

    SELECT CAST(appId AS CHAR) AS ApplicationId;
END //

-- The draft's header row, for its owner only.
CREATE PROCEDURE dbo.sp_getfvciapplicationdetails(IN ApplicationId VARCHAR(50), IN UserId INT)
BEGIN
    SELECT CAST(d.application_id AS CHAR) AS ApplicationId, d.fvci_registration_number AS FvciRegistrationNumber,
           d.created_at AS CreatedAt, d.updated_at AS UpdatedAt, d.status AS Status
    FROM selvotec.draft_fvci_applications d
    WHERE d.application_id = ApplicationId AND d.user_id = UserId;
END //

-- Section readers
CREATE PROCEDURE dbo.sp_getfvickycdetails(IN ApplicationId VARCHAR(50))
BEGIN
    SELECT t.name AS Name, t.has_other_name AS HasOtherName, t.other_name AS OtherName, t.date_of_incorporation AS DateOfIncorporation FROM dbo.draft_fvci_kyc_details t WHERE t.application_id = ApplicationId;
END //

CREATE PROCEDURE dbo.sp_GetKycLeiDetails(IN ApplicationId VARCHAR(50))
BEGIN
    SELECT t.trc_number AS TrcNumber, t.country_of_tax_residence AS CountryOfTaxResidence FROM dbo.draft_fvci_kyc_lei_details t WHERE t.application_id = ApplicationId ORDER BY t.seq;
END //

CREATE PROCEDURE dbo.sp_GetAddressDetails(IN ApplicationId VARCHAR(50))
BEGIN
    SELECT t.flat_block_no AS FlatBlockNo, t.building_premises_village_name AS BuildingPremisesVillageName, t.road_street_lane_name AS RoadStreetLaneName, t.town_city_district AS TownCityDistrict, t.zip_code AS ZipCode, t.country AS Country, t.perm_addr_country AS PermAddrCountry, t.nationality AS Nationality FROM dbo.draft_fvci_address_details t WHERE t.application_id = ApplicationId ORDER BY t.seq;
END //

CREATE PROCEDURE dbo.sp_GetTelephoneNumberDetails(IN ApplicationId VARCHAR(50))
BEGIN
    SELECT t.country_code AS CountryCode, t.std_code AS StdCode, t.phone_number AS PhoneNumber FROM dbo.draft_fvci_telephone_number_details t WHERE t.application_id = ApplicationId ORDER BY t.seq;
END //

CREATE PROCEDURE selvotec.sp_GetFaxNumberDetails(IN ApplicationId VARCHAR(50))
BEGIN
    SELECT t.application_id AS ApplicationId FROM dbo.draft_fvci_fax_number_details t WHERE t.application_id = ApplicationId ORDER BY t.seq;
END //

CREATE PROCEDURE dbo.sp_GetContactDetails(IN ApplicationId VARCHAR(50))
BEGIN
    SELECT t.fax_number AS FaxNumber, t.website AS Website, t.mobile_number AS MobileNumber, t.email_id AS EmailId FROM dbo.draft_fvci_contact_details t WHERE t.application_id = ApplicationId;
END //

CREATE PROCEDURE dbo.sp_getfvciekycbeneficialownerdetails(IN ApplicationId VARCHAR(50))
BEGIN
    SELECT t.application_id AS ApplicationId FROM dbo.draft_fvci_ekyc_beneficial_owner_details t WHERE t.application_id = ApplicationId ORDER BY t.seq;
END //

CREATE PROCEDURE dbo.sp_getfvciownershipdetails(IN ApplicationId VARCHAR(50))
BEGIN
    SELECT t.is_no_entity_holding_gt AS IsNoEntityHoldingGt, t.entity_holding AS EntityHolding FROM dbo.draft_fvci_ownership_details t WHERE t.application_id = ApplicationId;
END //

CREATE PROCEDURE dbo.sp_getfvciincomedetails(IN ApplicationId VARCHAR(50))
BEGIN
    SELECT t.source_of_income AS SourceOfIncome, t.code_of_business AS CodeOfBusiness, t.gross_annual_income AS GrossAnnualIncome, t.net_worth AS NetWorth, t.as_on_date AS AsOnDate FROM dbo.draft_fvci_income_details t WHERE t.application_id = ApplicationId;
END //

CREATE PROCEDURE dbo.sp_getfvicregistrationdetails(IN ApplicationId VARCHAR(50))
BEGIN
    SELECT t.type_of_applicant AS TypeOfApplicant, t.other_type_of_applicant AS OtherTypeOfApplicant, t.type_of_entity AS TypeOfEntity, t.is_provided_facta_crs_provided AS IsProvidedFactaCrsProvided, t.is_coming_from_global_custodian AS IsComingFromGlobalCustodian, t.ddp_name AS DdpName, t.ddp_registration_number AS DdpRegistrationNumber, t.custodian_name AS CustodianName, t.custodian_registration_number AS CustodianRegistrationNumber, t.dp_name AS DpName, t.dp_registration_number AS DpRegistrationNumber, t.bank_name AS BankName, t.bank_address AS BankAddress, t.is_associated_with_securities_market AS IsAssociatedWithSecuritiesMarket, t.does_hold_pan AS DoesHoldPan, t.pan_number AS PanNumber, t.is_violated_law AS IsViolatedLaw FROM dbo.draft_fvci_registration_details t WHERE t.application_id = ApplicationId;
END //

CREATE PROCEDURE selvotec.sp_GetBeneficialOwnershipByControlDetails(IN ApplicationId VARCHAR(50))
BEGIN
    SELECT t.application_id AS ApplicationId FROM dbo.draft_fvci_beneficial_ownership_by_control t WHERE t.application_id = ApplicationId;
END //

CREATE PROCEDURE dbo.sp_GetBeneficialOwnershipByControlDetailsList(IN ApplicationId VARCHAR(50))
BEGIN
    SELECT t.name_of_bo AS NameOfBo, t.method_of_control AS MethodOfControl, t.country AS Country, t.control_percentage AS ControlPercentage, t.is_individual AS IsIndividual FROM dbo.draft_fvci_beneficial_ownership_by_control_bo t WHERE t.application_id = ApplicationId ORDER BY t.seq;
END //

CREATE PROCEDURE dbo.sp_GetInvestmentManagerDetails(IN ApplicationId VARCHAR(50))
BEGIN
    SELECT t.application_id AS ApplicationId FROM dbo.draft_fvci_investment_manager_details t WHERE t.application_id = ApplicationId;
END //

CREATE PROCEDURE dbo.sp_GetComplianceOfficerDetails(IN ApplicationId VARCHAR(50))
BEGIN
    SELECT t.name AS Name, t.job_title AS JobTitle, t.phone_number AS PhoneNumber, t.status AS Status FROM dbo.draft_fvci_compliance_officer_details t WHERE t.application_id = ApplicationId;
END //

CREATE PROCEDURE dbo.sp_GetComplianceOfficerEmail(IN ApplicationId VARCHAR(50))
BEGIN
    SELECT t.email AS Email, t.status AS Status FROM dbo.draft_fvci_compliance_officer_email t WHERE t.application_id = ApplicationId;
END //

CREATE PROCEDURE dbo.sp_GetRegulatoryAuthority(IN ApplicationId VARCHAR(50))
BEGIN
    SELECT t.regulatory_authority_name AS RegulatoryAuthorityName, t.regulatory_authority_country AS RegulatoryAuthorityCountry, t.regulatory_authority_website AS RegulatoryAuthorityWebsite, t.regulatory_authority_reg_number AS RegulatoryAuthorityRegNumber, t.regulatory_authority_category AS RegulatoryAuthorityCategory FROM dbo.draft_fvci_regulatory_authority_details t WHERE t.application_id = ApplicationId;
END //

CREATE PROCEDURE dbo.sp_GetGlobalCustodianDetails(IN ApplicationId VARCHAR(50))
BEGIN
    SELECT t.name AS Name, t.country AS Country, t.registration_number AS RegistrationNumber, t.address AS Address FROM dbo.draft_fvci_global_custodian_details t WHERE t.application_id = ApplicationId;
END //

CREATE PROCEDURE dbo.sp_GetViolationDetails(IN ApplicationId VARCHAR(50))
BEGIN
    SELECT t.description AS Description FROM dbo.draft_fvci_incidents_of_law_violation t WHERE t.application_id = ApplicationId;
END //

CREATE PROCEDURE dbo.sp_GetBankDetails(IN ApplicationId VARCHAR(50))
BEGIN
    SELECT t.is_bank AS IsBank, t.name_of_bank AS NameOfBank, t.have_office_in_india AS HaveOfficeInIndia FROM dbo.draft_fvci_is_bank t WHERE t.application_id = ApplicationId;
END //

CREATE PROCEDURE dbo.sp_GetKraPermission(IN ApplicationId VARCHAR(50))
BEGIN
    SELECT t.is_kra_required AS IsKraRequired, t.name_of_fvci_representative AS NameOfFvciRepresentative, t.email1 AS Email1, t.email2 AS Email2, t.email3 AS Email3, t.phone_number AS PhoneNumber FROM dbo.draft_fvci_kra_permission t WHERE t.application_id = ApplicationId;
END //

CREATE PROCEDURE dbo.sp_GetSasmDetails(IN ApplicationId VARCHAR(50))
BEGIN
    SELECT t.application_id AS ApplicationId FROM dbo.draft_fvci_sasm_details t WHERE t.application_id = ApplicationId ORDER BY t.seq;
END //

CREATE PROCEDURE dbo.sp_GetBasisOfOwnershipDetailsList(IN ApplicationId VARCHAR(50))
BEGIN
    SELECT t.name_of_bo AS NameOfBo, t.stake AS Stake, t.name_of_entity AS NameOfEntity, t.country AS Country, t.stake_percentage AS StakePercentage, t.is_individual AS IsIndividual FROM dbo.draft_fvci_basis_of_ownership_bo t WHERE t.application_id = ApplicationId ORDER BY t.seq;
END //

CREATE PROCEDURE dbo.sp_GetFvciIndianMarketAssocians(IN ApplicationId VARCHAR(50))
BEGIN
    SELECT t.name AS Name, t.associated_as AS AssociatedAs, t.registration_number AS RegistrationNumber, t.period_of_registration AS PeriodOfRegistration FROM dbo.draft_fvci_indian_market_associans t WHERE t.application_id = ApplicationId ORDER BY t.seq;
END //

CREATE PROCEDURE dbo.sp_GetDeclarationUndertakingDetails(IN ApplicationId VARCHAR(50))
BEGIN
    SELECT t.name AS Name, t.capacity AS Capacity, t.date AS Date, t.place AS Place, t.name_of_signatory AS NameOfSignatory, t.designation_of_signatory AS DesignationOfSignatory, t.date_of_signature AS DateOfSignature, t.signature AS Signature FROM dbo.draft_fvci_declaration_undertaking t WHERE t.application_id = ApplicationId;
END //

-- KYC documents
CREATE PROCEDURE dbo.UpsertFvciKycDocuments(IN FvciApplicationId VARCHAR(50), IN DocumentType VARCHAR(20),
    IN DocumentIdentifier VARCHAR(200), IN DocumentPath VARCHAR(500), IN Status INT, IN CreatedAt DATETIME, IN UpdatedAt DATETIME)
BEGIN
    INSERT INTO dbo.fvci_kyc_documents (fvci_application_id, document_type, document_identifier, document_path, status, created_at, updated_at)
    VALUES (FvciApplicationId, DocumentType, DocumentIdentifier, DocumentPath, Status, COALESCE(CreatedAt, UpdatedAt, NOW()), COALESCE(UpdatedAt, NOW()))
    ON DUPLICATE KEY UPDATE document_type = VALUES(document_type), document_identifier = VALUES(document_identifier),
        status = VALUES(status), updated_at = VALUES(updated_at);
END //

CREATE PROCEDURE dbo.sp_GetKycDocuments(IN ApplicationId VARCHAR(50))
BEGIN
    SELECT k.fvci_application_id AS FvciApplicationId, k.document_type AS DocumentType, k.document_identifier AS DocumentIdentifier,
           k.document_path AS DocumentPath, k.status AS Status, k.created_at AS CreatedAt, k.updated_at AS UpdatedAt
    FROM dbo.fvci_kyc_documents k WHERE k.fvci_application_id = ApplicationId AND k.status = 1 ORDER BY k.id;
END //

CREATE PROCEDURE dbo.sp_GetKycDocumentByPath(IN ApplicationId VARCHAR(50), IN FilePath VARCHAR(500))
BEGIN
    SELECT k.fvci_application_id AS FvciApplicationId, k.document_type AS DocumentType, k.document_identifier AS DocumentIdentifier,
           k.document_path AS DocumentPath, k.status AS Status, k.created_at AS CreatedAt, k.updated_at AS UpdatedAt
    FROM dbo.fvci_kyc_documents k WHERE k.fvci_application_id = ApplicationId AND k.document_path = FilePath;
END //

-- Application list: an FVCI applicant sees its own drafts, a DDP the submitted applications of its
-- DDP's applicants, any other role every submitted application.
CREATE PROCEDURE dbo.sp_getapplications(IN RoleCode VARCHAR(20), IN UserId INT)
BEGIN
    IF RoleCode = 'FVCI' THEN
        SELECT CAST(d.application_id AS CHAR) AS ApplicationId, COALESCE(t.current_stage_id, 1) AS CurrentStageId,
               t.current_status AS CurrentStatus, d.fvci_registration_number AS FvciRegistrationNumber,
               k.name AS ApplicantName, d.user_id AS UserId, d.created_at AS CreatedAt, d.updated_at AS UpdatedAt
        FROM selvotec.draft_fvci_applications d
        LEFT JOIN selvotec.temp_fvci_application t ON t.application_id = d.application_id
        LEFT JOIN dbo.draft_fvci_kyc_details k ON k.application_id = d.application_id
        WHERE d.user_id = UserId ORDER BY d.application_id;
    ELSE
        SELECT CAST(t.application_id AS CHAR) AS ApplicationId, t.current_stage_id AS CurrentStageId,
               t.current_status AS CurrentStatus, t.fvci_registration_number AS FvciRegistrationNumber,
               k.name AS ApplicantName, t.user_id AS UserId, t.submitted_at AS CreatedAt, t.updated_at AS UpdatedAt
        FROM selvotec.temp_fvci_application t
        JOIN dbo.users a ON a.user_id = t.user_id
        LEFT JOIN dbo.draft_fvci_kyc_details k ON k.application_id = t.application_id
        WHERE RoleCode <> 'DDP' OR a.dp_id = (SELECT me.dp_id FROM dbo.users me WHERE me.user_id = UserId)
        ORDER BY t.application_id;
    END IF;
END //

-- Submits a draft: it goes to the DDP's review (stage 2, status 1 submitted); a resubmission after a
-- rejection moves it there again.
CREATE PROCEDURE dbo.sp_InsertFromDraft(IN ApplicationID VARCHAR(50))
BEGIN
    IF NOT EXISTS (SELECT 1 FROM selvotec.draft_fvci_applications d WHERE d.application_id = ApplicationID) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'No draft application with this id';
    END IF;
    INSERT INTO selvotec.temp_fvci_application (application_id, user_id, fvci_registration_number, current_stage_id, current_status)
    SELECT d.application_id, d.user_id, d.fvci_registration_number, 2, 1
    FROM selvotec.draft_fvci_applications d WHERE d.application_id = ApplicationID
    ON DUPLICATE KEY UPDATE current_stage_id = 2, current_status = 1, updated_at = NOW();
    UPDATE selvotec.draft_fvci_applications d SET d.status = 2, d.updated_at = NOW() WHERE d.application_id = ApplicationID;
END //

-- Records one decision at the application's current stage; an approval marks the application
-- approved (status 2).
CREATE PROCEDURE dbo.sp_insertapproval(IN application_id INT, IN user_id INT, IN status VARCHAR(20), IN remarks VARCHAR(2000))
BEGIN
    IF status LIKE 'approve%' THEN
        UPDATE selvotec.temp_fvci_application t SET t.current_status = 2, t.updated_at = NOW() WHERE t.application_id = application_id;
    END IF;
    INSERT INTO dbo.fvci_application_approval (application_id, user_id, status, remarks, stage_id)
    SELECT application_id, user_id, status, remarks,
           (SELECT t.current_stage_id FROM selvotec.temp_fvci_application t WHERE t.application_id = application_id);
END //

-- The ATS signers a DDP picked, as a JSON array of {"asm_id": n}; replaces any earlier pick.
CREATE PROCEDURE dbo.sp_InsertSelectedAtsByDdp(IN ApplicationId INT, IN SignRequired INT, IN AtsUser LONGTEXT)
BEGIN
    DELETE s FROM dbo.fvci_selected_ats s WHERE s.application_id = ApplicationId;
    INSERT INTO dbo.fvci_selected_ats (application_id, asm_id, sign_required)
    SELECT ApplicationId, j.asm_id, SignRequired
    FROM JSON_TABLE(COALESCE(AtsUser, '[]'), '$[*]' COLUMNS (asm_id INT PATH '$.asm_id')) j
    JOIN selvotec."ATS_MSTR_TBL" a ON a."AMT_ASM_ID" = j.asm_id;
END //

-- Records the signing certificate of an application whose ATS signers have been picked.
CREATE PROCEDURE dbo.sp_UpdateCertificateDetails(IN application_id INT, IN cert_serial_no VARCHAR(200), IN cert_thumbprint VARCHAR(200),
    IN cert_validdate VARCHAR(50), IN cert_subname VARCHAR(500), IN userId VARCHAR(50), OUT Success BOOLEAN, OUT ResponseMessage VARCHAR(255))
BEGIN
    IF NOT EXISTS (SELECT 1 FROM dbo.fvci_selected_ats s WHERE s.application_id = application_id) THEN
        SET Success = 0;
        SET ResponseMessage = 'No ATS signer is selected for this application.';
    ELSE
        INSERT INTO dbo.fvci_certificate_details (application_id, cert_serial_no, cert_thumbprint, cert_validdate, cert_subname, updated_by, updated_at)
        VALUES (application_id, cert_serial_no, cert_thumbprint, cert_validdate, cert_subname, userId, NOW())
        ON DUPLICATE KEY UPDATE cert_serial_no = VALUES(cert_serial_no), cert_thumbprint = VALUES(cert_thumbprint),
            cert_validdate = VALUES(cert_validdate), cert_subname = VALUES(cert_subname), updated_by = VALUES(updated_by), updated_at = NOW();
        SET Success = 1;
        SET ResponseMessage = 'Certificate details updated successfully.';
    END IF;
END //

-- Gives a submitted application its FVCI registration number (IN/FVCI/<year>/<id>), once.
CREATE PROCEDURE dbo.sp_UpdateFVCIRegNo(IN application_id INT, OUT Success BOOLEAN, OUT ResponseMessage VARCHAR(255))
BEGIN
    DECLARE regNo VARCHAR(50) DEFAULT NULL;
    IF NOT EXISTS (SELECT 1 FROM selvotec.temp_fvci_application t WHERE t.application_id = application_id) THEN
        SET Success = 0;
        SET ResponseMessage = 'Application is not submitted.';
    ELSE
        SELECT COALESCE(t.fvci_registration_number, CONCAT('IN/FVCI/', YEAR(NOW()), '/', LPAD(t.application_id, 6, '0'))) INTO regNo
        FROM selvotec.temp_fvci_application t WHERE t.application_id = application_id;
        UPDATE selvotec.temp_fvci_application t SET t.fvci_registration_number = regNo, t.updated_at = NOW() WHERE t.application_id = application_id;
        UPDATE selvotec.draft_fvci_applications d SET d.fvci_registration_number = regNo WHERE d.application_id = application_id;
        SET Success = 1;
        SET ResponseMessage = CONCAT('FVCI registration number ', regNo, ' updated successfully.');
    END IF;
END //

-- The certificate's data: applicant, registration number, address, and the recorded certificate.
CREATE PROCEDURE dbo.sp_getPDFDatabyAppId(IN ApplicationId VARCHAR(50))
BEGIN
    SELECT COALESCE(NULLIF(k.name, ''), u.entity_nm, u.user_nm) AS Username,
           t.fvci_registration_number AS FvciRegNo,
           (SELECT CONCAT_WS(', ', NULLIF(CONCAT_WS(' ', a.flat_block_no, a.building_premises_village_name), ''), a.road_street_lane_name,
                   a.town_city_district, a.zip_code, a.country)
            FROM dbo.draft_fvci_address_details a WHERE a.application_id = t.application_id ORDER BY a.seq LIMIT 1) AS Address,
           DATE_FORMAT(c.updated_at, '%d-%m-%Y') AS Date,
           du.place AS Place,
           c.cert_subname AS CertName,
           DATE_FORMAT(c.updated_at, '%d-%m-%Y %H:%i:%s') AS CertSignedDate,
           'Grant of FVCI registration' AS Reason
    FROM selvotec.temp_fvci_application t
    JOIN dbo.users u ON u.user_id = t.user_id
    LEFT JOIN dbo.draft_fvci_kyc_details k ON k.application_id = t.application_id
    LEFT JOIN dbo.draft_fvci_declaration_undertaking du ON du.application_id = t.application_id
    LEFT JOIN dbo.fvci_certificate_details c ON c.application_id = t.application_id
    WHERE t.application_id = ApplicationId;
END //

DELIMITER ;
