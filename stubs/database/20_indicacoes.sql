-- Stand-in tables of the maker's Principal module: referral types and referrals (indicações), with the view that the
-- referral lists read and the procedures that Indicacao and the name lists call. A referral belongs to a unit
-- (Principal_EmpresasId).

CREATE TABLE Principal_TiposIndicacao (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    Nome VARCHAR(72) NOT NULL
);

CREATE TABLE Principal_Indicacoes (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    Principal_EmpresasId CHAR(36) NOT NULL,
    Principal_TiposIndicacaoId CHAR(36) NULL,
    CPF_CNPJ VARCHAR(18) NOT NULL DEFAULT '',
    Nome_RazaoSocial VARCHAR(72) NOT NULL,
    Cep VARCHAR(9) NOT NULL DEFAULT '',
    Logradouro VARCHAR(72) NOT NULL DEFAULT '',
    Numero VARCHAR(15) NOT NULL DEFAULT '',
    Complemento VARCHAR(40) NOT NULL DEFAULT '',
    Bairro VARCHAR(72) NOT NULL DEFAULT '',
    Municipio VARCHAR(72) NOT NULL DEFAULT '',
    UF VARCHAR(2) NOT NULL DEFAULT '',
    TelefoneTipo1 CHAR(36) NULL,
    Telefone1DDD VARCHAR(2) NOT NULL DEFAULT '',
    Telefone1 VARCHAR(9) NOT NULL DEFAULT '',
    TelefoneTipo2 CHAR(36) NULL,
    Telefone2DDD VARCHAR(2) NOT NULL DEFAULT '',
    Telefone2 VARCHAR(9) NOT NULL DEFAULT '',
    TelefoneTipo3 CHAR(36) NULL,
    Telefone3DDD VARCHAR(2) NOT NULL DEFAULT '',
    Telefone3 VARCHAR(9) NOT NULL DEFAULT '',
    Email VARCHAR(40) NOT NULL DEFAULT '',
    Observacao TEXT NOT NULL,
    ComissaoPorc DECIMAL(18,4) NOT NULL DEFAULT 0,
    ComissaoValor DECIMAL(18,2) NOT NULL DEFAULT 0,
    PagamentoFatura TINYINT(1) NOT NULL DEFAULT 0,
    Situacao TINYINT(1) NOT NULL DEFAULT 1,
    CONSTRAINT FK_Principal_Indicacoes_Principal_UnidadesOrganizacionais FOREIGN KEY (Principal_EmpresasId) REFERENCES Principal_UnidadesOrganizacionais (Id),
    CONSTRAINT FK_Principal_Indicacoes_Principal_TiposIndicacao FOREIGN KEY (Principal_TiposIndicacaoId) REFERENCES Principal_TiposIndicacao (Id)
);

CREATE VIEW Principal_Indicacoes_View AS
SELECT i.Id, i.Principal_EmpresasId, i.Principal_TiposIndicacaoId, i.CPF_CNPJ, i.Nome_RazaoSocial, i.Cep, i.Logradouro,
       i.Numero, i.Complemento, i.Bairro, i.Municipio, i.UF, i.TelefoneTipo1, i.Telefone1DDD, i.Telefone1,
       i.TelefoneTipo2, i.Telefone2DDD, i.Telefone2, i.TelefoneTipo3, i.Telefone3DDD, i.Telefone3, i.Email,
       i.Observacao, i.ComissaoPorc, i.ComissaoValor, i.PagamentoFatura, i.Situacao
FROM Principal_Indicacoes i;

DELIMITER //

CREATE PROCEDURE Principal_Indicacoes_Get(IN Id CHAR(36))
BEGIN
    SELECT v.* FROM Principal_Indicacoes_View v WHERE v.Id = Id;
END //

CREATE PROCEDURE Principal_Indicacoes_Add(IN Id CHAR(36), IN Principal_EmpresasId CHAR(36),
    IN Principal_TiposIndicacaoId CHAR(36), IN CPF_CNPJ VARCHAR(18), IN Nome_RazaoSocial VARCHAR(72), IN Cep VARCHAR(9),
    IN Logradouro VARCHAR(72), IN Numero VARCHAR(15), IN Complemento VARCHAR(40), IN Bairro VARCHAR(72),
    IN Municipio VARCHAR(72), IN UF VARCHAR(2), IN TelefoneTipo1 CHAR(36), IN Telefone1DDD VARCHAR(2),
    IN Telefone1 VARCHAR(9), IN TelefoneTipo2 CHAR(36), IN Telefone2DDD VARCHAR(2), IN Telefone2 VARCHAR(9),
    IN TelefoneTipo3 CHAR(36), IN Telefone3DDD VARCHAR(2), IN Telefone3 VARCHAR(9), IN Email VARCHAR(40),
    IN Observacao TEXT, IN ComissaoPorc DECIMAL(18,4), IN ComissaoValor DECIMAL(18,2), IN PagamentoFatura TINYINT(1),
    IN Situacao TINYINT(1))
BEGIN
    INSERT INTO Principal_Indicacoes (Id, Principal_EmpresasId, Principal_TiposIndicacaoId, CPF_CNPJ, Nome_RazaoSocial,
        Cep, Logradouro, Numero, Complemento, Bairro, Municipio, UF, TelefoneTipo1, Telefone1DDD, Telefone1,
        TelefoneTipo2, Telefone2DDD, Telefone2, TelefoneTipo3, Telefone3DDD, Telefone3, Email, Observacao, ComissaoPorc,
        ComissaoValor, PagamentoFatura, Situacao)
    VALUES (Id, Principal_EmpresasId, Principal_TiposIndicacaoId, CPF_CNPJ, Nome_RazaoSocial, Cep, Logradouro, Numero,
        Complemento, Bairro, Municipio, UF, TelefoneTipo1, Telefone1DDD, Telefone1, TelefoneTipo2, Telefone2DDD,
        Telefone2, TelefoneTipo3, Telefone3DDD, Telefone3, Email, Observacao, ComissaoPorc, ComissaoValor,
        PagamentoFatura, Situacao);
END //

CREATE PROCEDURE Principal_Indicacoes_Update(IN Id CHAR(36), IN Principal_EmpresasId CHAR(36),
    IN Principal_TiposIndicacaoId CHAR(36), IN CPF_CNPJ VARCHAR(18), IN Nome_RazaoSocial VARCHAR(72), IN Cep VARCHAR(9),
    IN Logradouro VARCHAR(72), IN Numero VARCHAR(15), IN Complemento VARCHAR(40), IN Bairro VARCHAR(72),
    IN Municipio VARCHAR(72), IN UF VARCHAR(2), IN TelefoneTipo1 CHAR(36), IN Telefone1DDD VARCHAR(2),
    IN Telefone1 VARCHAR(9), IN TelefoneTipo2 CHAR(36), IN Telefone2DDD VARCHAR(2), IN Telefone2 VARCHAR(9),
    IN TelefoneTipo3 CHAR(36), IN Telefone3DDD VARCHAR(2), IN Telefone3 VARCHAR(9), IN Email VARCHAR(40),
    IN Observacao TEXT, IN ComissaoPorc DECIMAL(18,4), IN ComissaoValor DECIMAL(18,2), IN PagamentoFatura TINYINT(1),
    IN Situacao TINYINT(1))
BEGIN
    UPDATE Principal_Indicacoes i
    SET i.Principal_EmpresasId = Principal_EmpresasId, i.Principal_TiposIndicacaoId = Principal_TiposIndicacaoId,
        i.CPF_CNPJ = CPF_CNPJ, i.Nome_RazaoSocial = Nome_RazaoSocial, i.Cep = Cep, i.Logradouro = Logradouro,
        i.Numero = Numero, i.Complemento = Complemento, i.Bairro = Bairro, i.Municipio = Municipio, i.UF = UF,
        i.TelefoneTipo1 = TelefoneTipo1, i.Telefone1DDD = Telefone1DDD, i.Telefone1 = Telefone1,
        i.TelefoneTipo2 = TelefoneTipo2, i.Telefone2DDD = Telefone2DDD, i.Telefone2 = Telefone2,
        i.TelefoneTipo3 = TelefoneTipo3, i.Telefone3DDD = Telefone3DDD, i.Telefone3 = Telefone3, i.Email = Email,
        i.Observacao = Observacao, i.ComissaoPorc = ComissaoPorc, i.ComissaoValor = ComissaoValor,
        i.PagamentoFatura = PagamentoFatura, i.Situacao = Situacao
    WHERE i.Id = Id;
END //

CREATE PROCEDURE Principal_Indicacoes_Delete(IN Id CHAR(36))
BEGIN
    DELETE i FROM Principal_Indicacoes i WHERE i.Id = Id;
END //

CREATE PROCEDURE Principal_Indicacoes_GetList_Value()
BEGIN
    SELECT i.Id, i.Nome_RazaoSocial FROM Principal_Indicacoes i ORDER BY i.Nome_RazaoSocial;
END //

CREATE PROCEDURE Principal_Indicacoes_GetListWhitFilter_Value(IN NomeRazaoSocial VARCHAR(72))
BEGIN
    SELECT i.Id, i.Nome_RazaoSocial FROM Principal_Indicacoes i
    WHERE i.Nome_RazaoSocial LIKE CONCAT('%', NomeRazaoSocial, '%')
    ORDER BY i.Nome_RazaoSocial;
END //

DELIMITER ;
