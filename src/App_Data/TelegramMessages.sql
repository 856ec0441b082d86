CREATE TABLE TelegramMessages (
    ChatId BIGINT,
    UserId BIGINT,
    Username NVARCHAR(100),
    Message NTEXT,
    botname NVARCHAR(50)
);
