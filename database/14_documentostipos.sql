-- Document types (forms of payment) of each management group, and the view that their list reads. Transferencia marks
-- the group's document type of the transfers between accounts.

CREATE TABLE Financeiro_DocumentosTipos (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    GrupoGerencialId CHAR(36) NOT NULL,
    Nome VARCHAR(50) NOT NULL,
    Ativo TINYINT(1) NOT NULL DEFAULT 1,
    EmitirBoleto TINYINT(1) NOT NULL DEFAULT 0,
    Transferencia TINYINT(1) NOT NULL DEFAULT 0,
    CONSTRAINT FK_Financeiro_DocumentosTipos_Principal_GruposGerenciais FOREIGN KEY (GrupoGerencialId) REFERENCES Principal_GruposGerenciais (Id)
);

CREATE VIEW Financeiro_DocumentosTipos_View AS
SELECT d.Id, d.GrupoGerencialId, d.Nome, d.Ativo, d.EmitirBoleto, d.Transferencia
FROM Financeiro_DocumentosTipos d;
