-- Periodic payments and receipts (PagamentoPeriodico, RecebimentoPeriodico): the templates that are launched as entries
-- each month or year, and the views that their lists read. The names that the code looks for but that are longer than
-- MariaDB's 64 characters are shortened: the receipts' cost-centre key is FK_..._Financeiro_CentrosCustos (the name that
-- CentroCusto looks for), and each destination-account key adds _Destino to the account key's name.

CREATE TABLE Financeiro_PagamentosPeriodicos (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    ContaControleId CHAR(36) NOT NULL,
    ContaControleDestinoId CHAR(36) NULL,
    Descricao VARCHAR(255) NOT NULL,
    DocumentoTipo CHAR(36) NULL,
    PlanoContaId CHAR(36) NULL,
    CentroCustoId CHAR(36) NULL,
    ContatoId CHAR(36) NULL,
    ContratoId CHAR(36) NULL,
    VencimentoDia INT NOT NULL DEFAULT 1,
    ValorBruto DECIMAL(18,2) NOT NULL DEFAULT 0,
    Valor DECIMAL(18,2) NOT NULL DEFAULT 0,
    ValorBrutoPrevisto TINYINT(1) NOT NULL DEFAULT 0,
    ValorPrevisto TINYINT(1) NOT NULL DEFAULT 0,
    Competencia VARCHAR(2) NOT NULL,
    UltimoLancamento DATETIME NULL,
    Observacoes TEXT NOT NULL,
    PeriodoPagamento VARCHAR(1) NOT NULL DEFAULT 'M',
    VencimentoMes INT NOT NULL DEFAULT 1,
    RegistroVersao BINARY(8) NOT NULL,
    CONSTRAINT FK_Financeiro_PagamentosPeriodicos_Financeiro_Contas FOREIGN KEY (ContaControleId) REFERENCES Financeiro_Contas (Id),
    CONSTRAINT FK_Financeiro_PagamentosPeriodicos_Financeiro_Contas_Destino FOREIGN KEY (ContaControleDestinoId) REFERENCES Financeiro_Contas (Id),
    CONSTRAINT FK_Financeiro_PagamentosPeriodicos_Financeiro_DocumentosTipos FOREIGN KEY (DocumentoTipo) REFERENCES Financeiro_DocumentosTipos (Id),
    CONSTRAINT FK_Financeiro_PagamentosPeriodicos_Financeiro_PlanoContas FOREIGN KEY (PlanoContaId) REFERENCES Financeiro_PlanoContas (Id),
    CONSTRAINT FK_Financeiro_PagamentosPeriodicos_Financeiro_CentrosCustos FOREIGN KEY (CentroCustoId) REFERENCES Financeiro_CentrosCustos (Id),
    CONSTRAINT FK_Financeiro_PagamentosPeriodicos_Principal_Contatos FOREIGN KEY (ContatoId) REFERENCES Principal_Contatos (Id),
    CONSTRAINT FK_Financeiro_PagamentosPeriodicos_Financeiro_Contratos FOREIGN KEY (ContratoId) REFERENCES Financeiro_Contratos (Id)
);

CREATE TABLE Financeiro_RecebimentosPeriodicos (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    ContaControleId CHAR(36) NOT NULL,
    ContaControleDestinoId CHAR(36) NULL,
    Descricao VARCHAR(255) NOT NULL,
    DocumentoTipo CHAR(36) NULL,
    PlanoContaId CHAR(36) NULL,
    CentroCustoId CHAR(36) NULL,
    ContatoId CHAR(36) NULL,
    ContratoId CHAR(36) NULL,
    VencimentoDia INT NOT NULL DEFAULT 1,
    ValorBruto DECIMAL(18,2) NOT NULL DEFAULT 0,
    Valor DECIMAL(18,2) NOT NULL DEFAULT 0,
    ValorBrutoPrevisto TINYINT(1) NOT NULL DEFAULT 0,
    ValorPrevisto TINYINT(1) NOT NULL DEFAULT 0,
    Competencia VARCHAR(2) NOT NULL,
    UltimoLancamento DATETIME NULL,
    Observacoes TEXT NOT NULL,
    RegistroVersao BINARY(8) NOT NULL,
    CONSTRAINT FK_Financeiro_RecebimentosPeriodicos_Financeiro_Contas FOREIGN KEY (ContaControleId) REFERENCES Financeiro_Contas (Id),
    CONSTRAINT FK_Financeiro_RecebimentosPeriodicos_Financeiro_Contas_Destino FOREIGN KEY (ContaControleDestinoId) REFERENCES Financeiro_Contas (Id),
    CONSTRAINT FK_Financeiro_RecebimentosPeriodicos_Financeiro_DocumentosTipos FOREIGN KEY (DocumentoTipo) REFERENCES Financeiro_DocumentosTipos (Id),
    CONSTRAINT FK_Financeiro_RecebimentosPeriodicos_Financeiro_PlanoContas FOREIGN KEY (PlanoContaId) REFERENCES Financeiro_PlanoContas (Id),
    CONSTRAINT FK_Financeiro_RecebimentosPeriodicos_Financeiro_CentrosCustos FOREIGN KEY (CentroCustoId) REFERENCES Financeiro_CentrosCustos (Id),
    CONSTRAINT FK_Financeiro_RecebimentosPeriodicos_Principal_Contatos FOREIGN KEY (ContatoId) REFERENCES Principal_Contatos (Id),
    CONSTRAINT FK_Financeiro_RecebimentosPeriodicos_Financeiro_Contratos FOREIGN KEY (ContratoId) REFERENCES Financeiro_Contratos (Id)
);

-- The lists' rows: the template with the names of what it points at; the unit is the control account's.
CREATE VIEW Financeiro_PagamentosPeriodicos_View AS
SELECT p.*, d.Nome AS DocumentoTipoNome, pc.Nome AS PlanoConta, cc.Nome AS CentroCusto, c.ContaNome AS ContaControleNome,
       cd.ContaNome AS ContaControleDestinoNome, ct.Numero AS ContratoNumero, co.CpfCnpj AS ContatoCpfCnpj,
       co.NomeRazaoSocial AS ContatoNomeRazaoSocial, co.NomeFantasia AS ContatoNomeFantasia,
       c.UnidadeOrganizacionalId, u.NomeIdentificacaoRapida
FROM Financeiro_PagamentosPeriodicos p
JOIN Financeiro_Contas c ON c.Id = p.ContaControleId
JOIN Principal_UnidadesOrganizacionais u ON u.Id = c.UnidadeOrganizacionalId
LEFT JOIN Financeiro_Contas cd ON cd.Id = p.ContaControleDestinoId
LEFT JOIN Financeiro_DocumentosTipos d ON d.Id = p.DocumentoTipo
LEFT JOIN Financeiro_PlanoContas pc ON pc.Id = p.PlanoContaId
LEFT JOIN Financeiro_CentrosCustos cc ON cc.Id = p.CentroCustoId
LEFT JOIN Financeiro_Contratos ct ON ct.Id = p.ContratoId
LEFT JOIN Principal_Contatos co ON co.Id = p.ContatoId;

CREATE VIEW Financeiro_RecebimentosPeriodicos_View AS
SELECT r.*, d.Nome AS DocumentoTipoNome, pc.Nome AS PlanoConta, cc.Nome AS CentroCusto, c.ContaNome AS ContaControleNome,
       ct.Numero AS ContratoNumero, co.CpfCnpj AS ContatoCpfCnpj, co.NomeRazaoSocial AS ContatoNomeRazaoSocial,
       co.NomeFantasia AS ContatoNomeFantasia, c.UnidadeOrganizacionalId, u.NomeIdentificacaoRapida
FROM Financeiro_RecebimentosPeriodicos r
JOIN Financeiro_Contas c ON c.Id = r.ContaControleId
JOIN Principal_UnidadesOrganizacionais u ON u.Id = c.UnidadeOrganizacionalId
LEFT JOIN Financeiro_DocumentosTipos d ON d.Id = r.DocumentoTipo
LEFT JOIN Financeiro_PlanoContas pc ON pc.Id = r.PlanoContaId
LEFT JOIN Financeiro_CentrosCustos cc ON cc.Id = r.CentroCustoId
LEFT JOIN Financeiro_Contratos ct ON ct.Id = r.ContratoId
LEFT JOIN Principal_Contatos co ON co.Id = r.ContatoId;

DELIMITER //

CREATE PROCEDURE Financeiro_PagamentosPeriodicos_Get(IN Id CHAR(36))
BEGIN
    SELECT p.* FROM Financeiro_PagamentosPeriodicos p WHERE p.Id = Id;
END //

CREATE PROCEDURE Financeiro_PagamentosPeriodicos_Add(IN Id CHAR(36), IN ContaControleId CHAR(36), IN Descricao VARCHAR(255),
    IN DocumentoTipo CHAR(36), IN PlanoContaId CHAR(36), IN CentroCustoId CHAR(36), IN ContatoId CHAR(36),
    IN ContratoId CHAR(36), IN VencimentoDia INT, IN ValorBruto DECIMAL(18,2), IN Valor DECIMAL(18,2),
    IN ValorBrutoPrevisto TINYINT(1), IN ValorPrevisto TINYINT(1), IN Competencia VARCHAR(2), IN UltimoLancamento DATETIME,
    IN Observacoes TEXT, IN ContaControleDestinoId CHAR(36), IN PeriodoPagamento VARCHAR(1), IN VencimentoMes INT,
    OUT NewRegistroVersao BINARY(8))
BEGIN
    SET NewRegistroVersao = UNHEX(LPAD(HEX(UUID_SHORT()), 16, '0'));
    INSERT INTO Financeiro_PagamentosPeriodicos (Id, ContaControleId, Descricao, DocumentoTipo, PlanoContaId, CentroCustoId,
        ContatoId, ContratoId, VencimentoDia, ValorBruto, Valor, ValorBrutoPrevisto, ValorPrevisto, Competencia,
        UltimoLancamento, Observacoes, ContaControleDestinoId, PeriodoPagamento, VencimentoMes, RegistroVersao)
    VALUES (Id, ContaControleId, Descricao, DocumentoTipo, PlanoContaId, CentroCustoId, ContatoId, ContratoId, VencimentoDia,
        ValorBruto, Valor, ValorBrutoPrevisto, ValorPrevisto, Competencia, UltimoLancamento, Observacoes,
        ContaControleDestinoId, PeriodoPagamento, VencimentoMes, NewRegistroVersao);
END //

CREATE PROCEDURE Financeiro_PagamentosPeriodicos_Update(IN Id CHAR(36), IN ContaControleId CHAR(36), IN Descricao VARCHAR(255),
    IN DocumentoTipo CHAR(36), IN PlanoContaId CHAR(36), IN CentroCustoId CHAR(36), IN ContatoId CHAR(36),
    IN ContratoId CHAR(36), IN VencimentoDia INT, IN ValorBruto DECIMAL(18,2), IN Valor DECIMAL(18,2),
    IN ValorBrutoPrevisto TINYINT(1), IN ValorPrevisto TINYINT(1), IN Competencia VARCHAR(2), IN Observacoes TEXT,
    IN UltimoLancamento DATETIME, IN RegistroVersao BINARY(8), IN ContaControleDestinoId CHAR(36),
    IN PeriodoPagamento VARCHAR(1), IN VencimentoMes INT, OUT NewRegistroVersao BINARY(8))
BEGIN
    IF NOT EXISTS (SELECT 1 FROM Financeiro_PagamentosPeriodicos p WHERE p.Id = Id AND p.RegistroVersao = RegistroVersao) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'O pagamento periódico foi alterado ou excluído por outro usuário.';
    END IF;
    SET NewRegistroVersao = UNHEX(LPAD(HEX(UUID_SHORT()), 16, '0'));
    UPDATE Financeiro_PagamentosPeriodicos p
    SET p.ContaControleId = ContaControleId, p.Descricao = Descricao, p.DocumentoTipo = DocumentoTipo,
        p.PlanoContaId = PlanoContaId, p.CentroCustoId = CentroCustoId, p.ContatoId = ContatoId, p.ContratoId = ContratoId,
        p.VencimentoDia = VencimentoDia, p.ValorBruto = ValorBruto, p.Valor = Valor, p.ValorBrutoPrevisto = ValorBrutoPrevisto,
        p.ValorPrevisto = ValorPrevisto, p.Competencia = Competencia, p.Observacoes = Observacoes,
        p.UltimoLancamento = UltimoLancamento, p.ContaControleDestinoId = ContaControleDestinoId,
        p.PeriodoPagamento = PeriodoPagamento, p.VencimentoMes = VencimentoMes, p.RegistroVersao = NewRegistroVersao
    WHERE p.Id = Id;
END //

CREATE PROCEDURE Financeiro_PagamentosPeriodicos_Delete(IN Id CHAR(36))
BEGIN
    DELETE p FROM Financeiro_PagamentosPeriodicos p WHERE p.Id = Id;
END //

CREATE PROCEDURE Financeiro_RecebimentosPeriodicos_Get(IN Id CHAR(36))
BEGIN
    SELECT r.* FROM Financeiro_RecebimentosPeriodicos r WHERE r.Id = Id;
END //

CREATE PROCEDURE Financeiro_RecebimentosPeriodicos_Add(IN Id CHAR(36), IN ContaControleId CHAR(36), IN Descricao VARCHAR(255),
    IN DocumentoTipo CHAR(36), IN PlanoContaId CHAR(36), IN CentroCustoId CHAR(36), IN ContatoId CHAR(36),
    IN ContratoId CHAR(36), IN VencimentoDia INT, IN ValorBruto DECIMAL(18,2), IN Valor DECIMAL(18,2),
    IN ValorBrutoPrevisto TINYINT(1), IN ValorPrevisto TINYINT(1), IN Competencia VARCHAR(2), IN UltimoLancamento DATETIME,
    IN Observacoes TEXT, IN ContaControleDestinoId CHAR(36), OUT NewRegistroVersao BINARY(8))
BEGIN
    SET NewRegistroVersao = UNHEX(LPAD(HEX(UUID_SHORT()), 16, '0'));
    INSERT INTO Financeiro_RecebimentosPeriodicos (Id, ContaControleId, Descricao, DocumentoTipo, PlanoContaId, CentroCustoId,
        ContatoId, ContratoId, VencimentoDia, ValorBruto, Valor, ValorBrutoPrevisto, ValorPrevisto, Competencia,
        UltimoLancamento, Observacoes, ContaControleDestinoId, RegistroVersao)
    VALUES (Id, ContaControleId, Descricao, DocumentoTipo, PlanoContaId, CentroCustoId, ContatoId, ContratoId, VencimentoDia,
        ValorBruto, Valor, ValorBrutoPrevisto, ValorPrevisto, Competencia, UltimoLancamento, Observacoes,
        ContaControleDestinoId, NewRegistroVersao);
END //

CREATE PROCEDURE Financeiro_RecebimentosPeriodicos_Update(IN Id CHAR(36), IN ContaControleId CHAR(36), IN Descricao VARCHAR(255),
    IN DocumentoTipo CHAR(36), IN PlanoContaId CHAR(36), IN CentroCustoId CHAR(36), IN ContatoId CHAR(36),
    IN ContratoId CHAR(36), IN VencimentoDia INT, IN ValorBruto DECIMAL(18,2), IN Valor DECIMAL(18,2),
    IN ValorBrutoPrevisto TINYINT(1), IN ValorPrevisto TINYINT(1), IN Competencia VARCHAR(2), IN UltimoLancamento DATETIME,
    IN Observacoes TEXT, IN RegistroVersao BINARY(8), IN ContaControleDestinoId CHAR(36), OUT NewRegistroVersao BINARY(8))
BEGIN
    IF NOT EXISTS (SELECT 1 FROM Financeiro_RecebimentosPeriodicos r WHERE r.Id = Id AND r.RegistroVersao = RegistroVersao) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'O recebimento periódico foi alterado ou excluído por outro usuário.';
    END IF;
    SET NewRegistroVersao = UNHEX(LPAD(HEX(UUID_SHORT()), 16, '0'));
    UPDATE Financeiro_RecebimentosPeriodicos r
    SET r.ContaControleId = ContaControleId, r.Descricao = Descricao, r.DocumentoTipo = DocumentoTipo,
        r.PlanoContaId = PlanoContaId, r.CentroCustoId = CentroCustoId, r.ContatoId = ContatoId, r.ContratoId = ContratoId,
        r.VencimentoDia = VencimentoDia, r.ValorBruto = ValorBruto, r.Valor = Valor, r.ValorBrutoPrevisto = ValorBrutoPrevisto,
        r.ValorPrevisto = ValorPrevisto, r.Competencia = Competencia, r.UltimoLancamento = UltimoLancamento,
        r.Observacoes = Observacoes, r.ContaControleDestinoId = ContaControleDestinoId, r.RegistroVersao = NewRegistroVersao
    WHERE r.Id = Id;
END //

CREATE PROCEDURE Financeiro_RecebimentosPeriodicos_Delete(IN Id CHAR(36))
BEGIN
    DELETE r FROM Financeiro_RecebimentosPeriodicos r WHERE r.Id = Id;
END //

DELIMITER ;
