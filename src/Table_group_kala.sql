CREATE TABLE Table_group_kala
(
    code int NOT NULL PRIMARY KEY,
    name nvarchar(50)
)
