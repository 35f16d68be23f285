-- Stand-in tables of the maker's Principal module (not part of this library): management groups, organisational
-- units and contacts, with the columns that the library's views, procedures and the Principal stand-ins read.

CREATE TABLE Principal_GruposGerenciais (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    Nome VARCHAR(255) NOT NULL
);

CREATE TABLE Principal_UnidadesOrganizacionais (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    GrupoGerencialId CHAR(36) NOT NULL,
    NomeRazaoSocial VARCHAR(255) NOT NULL,
    NomeFantasia VARCHAR(255) NOT NULL DEFAULT '',
    NomeIdentificacaoRapida VARCHAR(50) NOT NULL DEFAULT '',
    CONSTRAINT FK_Principal_UnidadesOrganizacionais_Principal_GruposGerenciais FOREIGN KEY (GrupoGerencialId) REFERENCES Principal_GruposGerenciais (Id)
);

CREATE TABLE Principal_Contatos (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    CpfCnpj VARCHAR(20) NOT NULL DEFAULT '',
    NomeRazaoSocial VARCHAR(255) NOT NULL,
    NomeFantasia VARCHAR(255) NOT NULL DEFAULT '',
    Municipio VARCHAR(72) NOT NULL DEFAULT '',
    UF VARCHAR(2) NOT NULL DEFAULT '',
    Nome VARCHAR(255) NOT NULL DEFAULT '',
    Cargo VARCHAR(255) NOT NULL DEFAULT '',
    Telefone1DDD VARCHAR(4) NOT NULL DEFAULT '',
    Telefone1 VARCHAR(20) NOT NULL DEFAULT '',
    Telefone1Tipo CHAR(36) NULL,
    Telefone2DDD VARCHAR(4) NOT NULL DEFAULT '',
    Telefone2 VARCHAR(20) NOT NULL DEFAULT '',
    Telefone2Tipo CHAR(36) NULL,
    Telefone3DDD VARCHAR(4) NOT NULL DEFAULT '',
    Telefone3 VARCHAR(20) NOT NULL DEFAULT '',
    Telefone3Tipo CHAR(36) NULL,
    Radio VARCHAR(50) NOT NULL DEFAULT '',
    Email VARCHAR(255) NOT NULL DEFAULT '',
    ContatoCobranca VARCHAR(255) NOT NULL DEFAULT '',
    CargoContatoCobranca VARCHAR(255) NOT NULL DEFAULT '',
    Telefone1CobrancaDDD VARCHAR(4) NOT NULL DEFAULT '',
    Telefone1Cobranca VARCHAR(20) NOT NULL DEFAULT '',
    Telefone1CobrancaTipo CHAR(36) NULL,
    Telefone2CobrancaDDD VARCHAR(4) NOT NULL DEFAULT '',
    Telefone2Cobranca VARCHAR(20) NOT NULL DEFAULT '',
    Telefone2CobrancaTipo CHAR(36) NULL,
    Telefone3CobrancaDDD VARCHAR(4) NOT NULL DEFAULT '',
    Telefone3Cobranca VARCHAR(20) NOT NULL DEFAULT '',
    Telefone3CobrancaTipo CHAR(36) NULL,
    RadioCobranca VARCHAR(50) NOT NULL DEFAULT '',
    EmailCobranca VARCHAR(255) NOT NULL DEFAULT ''
);

-- One management group, unit and contact, for the example and the tests.
INSERT INTO Principal_GruposGerenciais (Id, Nome) VALUES ('6f1c1a3e-0d55-4c6e-9a51-3f1f0d0a0001', 'Grupo Exemplo');
INSERT INTO Principal_UnidadesOrganizacionais (Id, GrupoGerencialId, NomeRazaoSocial, NomeFantasia)
VALUES ('6f1c1a3e-0d55-4c6e-9a51-3f1f0d0a0002', '6f1c1a3e-0d55-4c6e-9a51-3f1f0d0a0001', 'Unidade Exemplo Ltda', 'Unidade Exemplo');
INSERT INTO Principal_Contatos (Id, CpfCnpj, NomeRazaoSocial, NomeFantasia, Municipio, UF, Nome, Telefone1DDD, Telefone1, Email)
VALUES ('6f1c1a3e-0d55-4c6e-9a51-3f1f0d0a0003', '12.345.678/0001-95', 'Cliente Exemplo S/A', 'Cliente Exemplo', 'Curitiba', 'PR', 'Maria Souza', '41', '3333-4444', 'maria@example.com');
