/*
 * Holds a 2x2 float matrix stored row-major as matrix[row][col]. It is built empty or from two
 * column vectors, and can be scaled in place, applied to a column vector, or inverted.
 */
using UnityEngine;

namespace Game
{
    public class Matrix2x2
    {
        public float[][] matrix;

        public Matrix2x2()
        {
            matrix = new float[2][];
            for (int i = 0; i < 2; i++)
            {
                matrix[i] = new float[2];
            }
        }

        /// <summary>
        /// col0 fills the first column and col1 the second, so (a,b) and (c,d) give rows [a c] and
        /// [b d].
        /// </summary>
        public Matrix2x2(Vector2 col0, Vector2 col1):this()
        {
            matrix[0][0] = col0.x;
            matrix[1][0] = col0.y;
            matrix[0][1] = col1.x;
            matrix[1][1] = col1.y;
        }

        public void Multiple(float ratio)
        {
            for (int i = 0; i < 2; i++)
            {
                for (int j = 0; j < 2; j++)
                {
                    matrix[i][j] *= ratio;
                }
            }
        }

        /// <summary>
        /// Product with a column vector: x is row 0 dotted with vCol, and y is row 1 dotted with
        /// vCol.
        /// </summary>
        public Vector2 Multiple(Vector2 vCol)
        {
            return new Vector2
            {
                x = matrix[0][0] * vCol.x + matrix[0][1] * vCol.y,
                y = matrix[1][0] * vCol.x + matrix[1][1] * vCol.y
            };
        }

        /// <summary>
        /// Computes the adjugate divided by the determinant. For example, rows [2 1],[1 1] have
        /// determinant 1 and inverse [1 -1],[-1 2]. A zero determinant logs an error and returns
        /// null, so callers must check the result.
        /// </summary>
        public Matrix2x2 Inverse()
        {
            Matrix2x2 rtn = new Matrix2x2();

            rtn.matrix[0][0] = matrix[1][1];
            rtn.matrix[0][1] = -matrix[0][1];
            rtn.matrix[1][0] = -matrix[1][0];
            rtn.matrix[1][1] = matrix[0][0];
            
            float denominator = matrix[0][0] * matrix[1][1] - matrix[0][1] * matrix[1][0];

            if (denominator == 0)
            {
                Debug.LogError("矩阵两条列向量垂直，没有逆矩阵");
                return null;
            }

            rtn.Multiple(1f / denominator);

            return rtn;
        }
    }
}
