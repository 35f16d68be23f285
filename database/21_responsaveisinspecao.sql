-- Views and procedures of the inspection staff (ResponsavelInspecao), their functions (Funcao) and the contact types
-- (ContatoTipo), over the Principal module's tables (stubs/database/21_responsaveisinspecao.sql). The foreign key
-- FK_Principal_ResponsaveisInspecao_Principal_UnidadesOrganizacionais, whose name is longer than MariaDB allows, is
-- checked by the procedures, which raise an error under its name as SQL Server would.

CREATE VIEW Principal_Funcoes_View AS
SELECT f.Id, f.Nome, f.Inspetor, f.ResponsavelTecnico, f.Ativo, f.Principal_UnidadeOrganizacionalId
FROM Principal_Funcoes f;

CREATE VIEW Principal_ResponsaveisInspecao_View AS
SELECT r.Id, r.Principal_FuncaoId, r.Principal_EmpresasId, r.Nome, r.CPF, r.RG, r.Crea, r.DataExpedicaoCrea, r.CEP,
       r.Logradouro, r.Numero, r.Complemento, r.Bairro, r.Municipio, r.UF, r.TelefoneTipo1, r.Telefone1DDD,
       r.Telefone1, r.TelefoneTipo2, r.Telefone2DDD, r.Telefone2, r.Email, r.Carimbo, r.Sexo, r.Situacao,
       r.InspetorCipp, r.InspetorCiv, r.InspetorSegurancaVeicular, t1.Descricao AS TipoTelefone1,
       t2.Descricao AS TipoTelefone2, f.Nome AS Funcao, f.Inspetor, f.ResponsavelTecnico, f.Ativo AS FuncaoAtiva,
       u.GrupoGerencialId
FROM Principal_ResponsaveisInspecao r
JOIN Principal_Funcoes f ON f.Id = r.Principal_FuncaoId
JOIN Principal_UnidadesOrganizacionais u ON u.Id = r.Principal_EmpresasId
LEFT JOIN Principal_ContatosTipos t1 ON t1.Id = r.TelefoneTipo1
LEFT JOIN Principal_ContatosTipos t2 ON t2.Id = r.TelefoneTipo2;

DELIMITER //

CREATE PROCEDURE Principal_ContatosTipos_Get(IN Id CHAR(36))
BEGIN
    SELECT t.Id, t.Codigo, t.Descricao FROM Principal_ContatosTipos t WHERE t.Id = Id;
END //

-- The list's filter and order are the text of a WHERE and an ORDER BY (ContatoTipoPesquisa builds the filter).
CREATE PROCEDURE Principal_ContatosTipos_GetList(IN Filter TEXT, IN `Order` TEXT)
BEGIN
    SET @sql = CONCAT('SELECT t.Id, t.Codigo, t.Descricao FROM Principal_ContatosTipos t',
        IF(IFNULL(Filter, '') = '', '', CONCAT(' WHERE ', Filter)),
        IF(IFNULL(`Order`, '') = '', '', CONCAT(' ORDER BY ', `Order`)));
    PREPARE lista FROM @sql;
    EXECUTE lista;
    DEALLOCATE PREPARE lista;
END //

CREATE PROCEDURE Principal_ContatosTipos_Add(IN Id CHAR(36), IN Codigo VARCHAR(2), IN Descricao VARCHAR(50))
BEGIN
    INSERT INTO Principal_ContatosTipos (Id, Codigo, Descricao) VALUES (Id, Codigo, Descricao);
END //

CREATE PROCEDURE Principal_ContatosTipos_Update(IN Id CHAR(36), IN Codigo VARCHAR(2), IN Descricao VARCHAR(50))
BEGIN
    UPDATE Principal_ContatosTipos t SET t.Codigo = Codigo, t.Descricao = Descricao WHERE t.Id = Id;
END //

CREATE PROCEDURE Principal_ContatosTipos_Delete(IN Id CHAR(36))
BEGIN
    DELETE t FROM Principal_ContatosTipos t WHERE t.Id = Id;
END //

CREATE PROCEDURE Principal_Funcoes_Get(IN Id CHAR(36))
BEGIN
    SELECT f.Id, f.Nome, f.Inspetor, f.ResponsavelTecnico, f.Ativo FROM Principal_Funcoes f WHERE f.Id = Id;
END //

CREATE PROCEDURE Principal_Funcoes_GetList_Value()
BEGIN
    SELECT f.Id, f.Nome FROM Principal_Funcoes f ORDER BY f.Nome;
END //

CREATE PROCEDURE Principal_Funcoes_Add(IN Id CHAR(36), IN Nome VARCHAR(72), IN Inspetor TINYINT(1),
    IN ResponsavelTecnico TINYINT(1), IN Ativo TINYINT(1))
BEGIN
    INSERT INTO Principal_Funcoes (Id, Nome, Inspetor, ResponsavelTecnico, Ativo)
    VALUES (Id, Nome, Inspetor, ResponsavelTecnico, Ativo);
END //

CREATE PROCEDURE Principal_Funcoes_Update(IN Id CHAR(36), IN Nome VARCHAR(72), IN Inspetor TINYINT(1),
    IN ResponsavelTecnico TINYINT(1), IN Ativo TINYINT(1))
BEGIN
    UPDATE Principal_Funcoes f
    SET f.Nome = Nome, f.Inspetor = Inspetor, f.ResponsavelTecnico = ResponsavelTecnico, f.Ativo = Ativo
    WHERE f.Id = Id;
END //

CREATE PROCEDURE Principal_Funcoes_Delete(IN Id CHAR(36))
BEGIN
    DELETE f FROM Principal_Funcoes f WHERE f.Id = Id;
END //

CREATE PROCEDURE Principal_ResponsaveisInspecao_Get(IN Id CHAR(36))
BEGIN
    SELECT r.Id, r.Principal_EmpresasId, r.Principal_FuncaoId, r.Nome, r.CPF, r.RG, r.Crea, r.DataExpedicaoCrea,
           r.CEP, r.Logradouro, r.Numero, r.Complemento, r.Bairro, r.Municipio, r.UF, r.TelefoneTipo1,
           r.Telefone1DDD, r.Telefone1, r.TelefoneTipo2, r.Telefone2DDD, r.Telefone2, r.Email, r.Carimbo, r.Sexo,
           r.Situacao, r.InspetorCipp, r.InspetorCiv, r.InspetorSegurancaVeicular
    FROM Principal_ResponsaveisInspecao r
    WHERE r.Id = Id;
END //

CREATE PROCEDURE Principal_ResponsaveisInspecao_Add(IN Id CHAR(36), IN Principal_EmpresasId CHAR(36),
    IN Principal_FuncaoId CHAR(36), IN Nome VARCHAR(50), IN CPF VARCHAR(14), IN RG VARCHAR(20), IN Crea VARCHAR(20),
    IN DataExpedicaoCrea DATETIME, IN CEP VARCHAR(8), IN Logradouro VARCHAR(100), IN Numero VARCHAR(10),
    IN Complemento VARCHAR(50), IN Bairro VARCHAR(72), IN Municipio VARCHAR(72), IN UF VARCHAR(2),
    IN TelefoneTipo1 CHAR(36), IN Telefone1DDD VARCHAR(2), IN Telefone1 VARCHAR(10), IN TelefoneTipo2 CHAR(36),
    IN Telefone2DDD VARCHAR(2), IN Telefone2 VARCHAR(10), IN Email VARCHAR(255), IN Carimbo VARCHAR(255),
    IN Sexo VARCHAR(1), IN Situacao TINYINT(1), IN InspetorCipp TINYINT(1), IN InspetorCiv TINYINT(1),
    IN InspetorSegurancaVeicular TINYINT(1))
BEGIN
    IF NOT EXISTS (SELECT 1 FROM Principal_UnidadesOrganizacionais u WHERE u.Id = Principal_EmpresasId) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'FK_Principal_ResponsaveisInspecao_Principal_UnidadesOrganizacionais: a empresa não existe.';
    END IF;
    INSERT INTO Principal_ResponsaveisInspecao (Id, Principal_EmpresasId, Principal_FuncaoId, Nome, CPF, RG, Crea,
        DataExpedicaoCrea, CEP, Logradouro, Numero, Complemento, Bairro, Municipio, UF, TelefoneTipo1, Telefone1DDD,
        Telefone1, TelefoneTipo2, Telefone2DDD, Telefone2, Email, Carimbo, Sexo, Situacao, InspetorCipp, InspetorCiv,
        InspetorSegurancaVeicular)
    VALUES (Id, Principal_EmpresasId, Principal_FuncaoId, Nome, CPF, RG, Crea, DataExpedicaoCrea, CEP, Logradouro,
        Numero, Complemento, Bairro, Municipio, UF, TelefoneTipo1, Telefone1DDD, Telefone1, TelefoneTipo2,
        Telefone2DDD, Telefone2, Email, Carimbo, Sexo, Situacao, InspetorCipp, InspetorCiv, InspetorSegurancaVeicular);
END //

CREATE PROCEDURE Principal_ResponsaveisInspecao_Update(IN Id CHAR(36), IN Principal_EmpresasId CHAR(36),
    IN Principal_FuncaoId CHAR(36), IN Nome VARCHAR(50), IN CPF VARCHAR(14), IN RG VARCHAR(20), IN Crea VARCHAR(20),
    IN DataExpedicaoCrea DATETIME, IN CEP VARCHAR(8), IN Logradouro VARCHAR(100), IN Numero VARCHAR(10),
    IN Complemento VARCHAR(50), IN Bairro VARCHAR(72), IN Municipio VARCHAR(72), IN UF VARCHAR(2),
    IN TelefoneTipo1 CHAR(36), IN Telefone1DDD VARCHAR(2), IN Telefone1 VARCHAR(10), IN TelefoneTipo2 CHAR(36),
    IN Telefone2DDD VARCHAR(2), IN Telefone2 VARCHAR(10), IN Email VARCHAR(255), IN Carimbo VARCHAR(255),
    IN Sexo VARCHAR(1), IN Situacao TINYINT(1), IN InspetorCipp TINYINT(1), IN InspetorCiv TINYINT(1),
    IN InspetorSegurancaVeicular TINYINT(1))
BEGIN
    IF NOT EXISTS (SELECT 1 FROM Principal_UnidadesOrganizacionais u WHERE u.Id = Principal_EmpresasId) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'FK_Principal_ResponsaveisInspecao_Principal_UnidadesOrganizacionais: a empresa não existe.';
    END IF;
    UPDATE Principal_ResponsaveisInspecao r
    SET r.Principal_EmpresasId = Principal_EmpresasId, r.Principal_FuncaoId = Principal_FuncaoId, r.Nome = Nome,
        r.CPF = CPF, r.RG = RG, r.Crea = Crea, r.DataExpedicaoCrea = DataExpedicaoCrea, r.CEP = CEP,
        r.Logradouro = Logradouro, r.Numero = Numero, r.Complemento = Complemento, r.Bairro = Bairro,
        r.Municipio = Municipio, r.UF = UF, r.TelefoneTipo1 = TelefoneTipo1, r.Telefone1DDD = Telefone1DDD,
        r.Telefone1 = Telefone1, r.TelefoneTipo2 = TelefoneTipo2, r.Telefone2DDD = Telefone2DDD,
        r.Telefone2 = Telefone2, r.Email = Email, r.Carimbo = Carimbo, r.Sexo = Sexo, r.Situacao = Situacao,
        r.InspetorCipp = InspetorCipp, r.InspetorCiv = InspetorCiv,
        r.InspetorSegurancaVeicular = InspetorSegurancaVeicular
    WHERE r.Id = Id;
END //

CREATE PROCEDURE Principal_ResponsaveisInspecao_Delete(IN Id CHAR(36))
BEGIN
    DELETE r FROM Principal_ResponsaveisInspecao r WHERE r.Id = Id;
END //

DELIMITER ;
